/*
 * Tests the localized text lookups of the plug-in on hosts built with the helpers of
 * ParameterTests, which are imported statically: NewHost, Ied, CodeC, Prop and Node. The first
 * test covers text lookup, supported cultures and communication event texts for English with IEC,
 * and checks that nothing is logged. The second test sets an unsupported language and standard and
 * checks that the English IEC texts are used and that each fallback is logged.
 */
using System.Collections;
using System.Globalization;
using System.IO;
using System.Linq;
using DRAVEVIO.PCM.ObjectTypes.FI.PST;
using DRAVEVIO.PCM.PCMInterfaces;
using DRAVEVIO.PCM.PCMInterfaces.Data.ParameterDataServer;
using Xunit;
using static IEDConfigurator.Tests.ParameterTests;

namespace IEDConfigurator.Tests
{
    /// <summary>Localized texts of the application design (Language Support/&lt;language&gt;/&lt;standard&gt;/ad.resources).</summary>
    public class LocalizationTests
    {
        [Fact]
        public void TextsAndCulturesComeFromTheLanguageSupportFolders()
        {
            using (Host host = NewHost(Ied("IED1", CodeC, Prop("ConPackRevision", "3.0"))))
            {
                CultureInfo english = new CultureInfo("en-US");
                Assert.Equal("Start value", host.Tiger.GetString("StartValue", english, Terminology.IEC));
                Assert.Equal("Rear port", host.Tiger.GetString("RearPort", english, Terminology.IEC, host.Node("IED1")));
                // An unknown key comes back as the key itself rather than as null or an error.
                Assert.Equal("NoSuchKey", host.Tiger.GetString("NoSuchKey", english, Terminology.IEC));
                // The plug-in-wide list and the per-node list both hold exactly one culture: en-US
                // with IEC.
                Assert.Equal(new[] { "en-US IEC" }, ((IPCMLocalization_v2)host.Tiger).GetSupportedCultures().Select(c => c.CultureInfo.Name + " " + c.Terminology));
                Assert.Equal(new[] { "en-US IEC" }, host.Tiger.GetSupportedCultures(host.Node("IED1")).Select(c => c.CultureInfo.Name + " " + c.Terminology));
                Hashtable texts = host.Tiger.GetCommunicationEventDescriptions(english, "IEC");
                // The terminology is passed here as the string "IEC", and the table holds 18
                // descriptions keyed by name.
                Assert.Equal(18, texts.Count);
                Assert.Equal("IP address", texts["IPAddress"]);
                // A supported culture and standard log nothing, so an empty log proves no fallback
                // happened.
                Assert.Equal("", host.Log);
            }
        }

        [Fact]
        public void AMissingLanguageFallsBackToEnglishAndAMissingStandardToIEC()
        {
            using (Host host = NewHost(Ied("IED1", CodeC, Prop("Language", "de-DE"), Prop("Standard", "ANSI"), Node("AppLN", "APP1", "PHLPTOC_Settings"))))
            {
                string folder;
                // The folder the texts were read from comes back through the out parameter.
                IParameterTypeData[] parameters = host.Tiger.GetLanguageMappedParametersForLNs(host.Node("APP1"), out folder);
                Assert.EndsWith(Path.Combine("3.0", "Language Support", "EN", "IEC"), folder);
                Assert.Equal("Start value", ((ParameterData)parameters[1]).Description);
                // For the IED's Language property the logged code is the short "DE", not "de-DE".
                Assert.Contains("Language not supported: DE. Using the default.", host.Log);
                Assert.Contains("Standard not supported: ANSI. Using the default.", host.Log);

                // Asking for de-DE with IEC_61850 still returns the English IEC text, and the
                // messages that follow name the full culture and the terminology as given.
                Assert.Equal("Operate delay time", host.Tiger.GetString("OperateDelayTime", new CultureInfo("de-DE"), Terminology.IEC_61850));
                Assert.Contains("Language not supported: de-DE. Using the default.", host.Log);
                Assert.Contains("Standard not supported: IEC_61850. Using the default.", host.Log);
            }
        }
    }
}
