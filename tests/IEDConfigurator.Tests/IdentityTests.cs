using DRAVEVIO.PCM.PCMInterfaces;
using Xunit;

namespace IEDConfigurator.Tests
{
    public class IdentityTests
    {
        [Fact]
        public void ObjectTypeIdentityComesFromTheResources()
        {
            using (Host host = new Host("<structure type=\"PlantStructure\"><object type=\"REF615\" caption=\"IED1\"/></structure>"))
            {
                IPCMObjectType type = host.Tiger;
                Assert.Equal("REF615", type.Name);
                Assert.Equal(16, type.Icon.Width);
            }
        }
    }
}
