/*
 * Adds two debug verb handlers to the partial TigerObject class. One reports timing and loop
 * counters that other parts of the class collect into fields. It then loads the CDS type data for
 * the selected object and can show it in a modal window: housings, hardware modules with their
 * channels, application and system function blocks with their signals, any repeated type object
 * ids, and missing function block descriptions. The other handler tests reading a file from the
 * device and writing a file to it through CommunicationHelper, with the direction picked from a
 * three-button message box.
 */
using System;
using System.Diagnostics;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using System.Resources;
using System.IO;
using DRAVEVIO.PCM.ObjectTypes.FI.Tiger.CDS;
using DRAVEVIO.PCM.ObjectTypes.FI.Tiger.Communication;
using DRAVEVIO.PCM.ObjectTypes.FI.Tiger.ConPackUtilities;
using DRAVEVIO.PCM.ObjectTypes.FI.Tiger.CRW;
using DRAVEVIO.PCM.ObjectTypes.FI.Tiger.ICM;
using DRAVEVIO.PCM.PCMInterfaces;
using DRAVEVIO.PCM.PCMInterfaces.Tools.PST;
using DRAVEVIO.PCM.PCMInterfaces.Data.ParameterDataServer;
using DRAVEVIO.PCM.PCMInterfaces.Tools.MonitoringInterfaces;
using DRAVEVIO.PCM.PCMInterfaces.Tools.DRInterfaces;
using DRAVEVIO.PCM.PCMInterfaces.Tools.CRW;
using DRAVEVIO.PCM.PCMConfigurationWizard;
using DRAVEVIO.PCM.PCMInterfaces.Connectivity.CDS;
using DRAVEVIO.PCM.PCMInterfaces.Communication;
using DRAVEVIO.PCM.Tools.ACTInterfaces;
using DRAVEVIO.PCM.PCMInterfaces.CMTInterfaces;
using DRAVEVIO.PCM.Tools.ICMInterfaces;
using DRAVEVIO.PCM.Utility.Exceptions;
using DRAVEVIO.PCM.Utility.Logging;

using DRAVEVIO.PCM.PCMInterfaces.CDSInterfaces;
using DRAVEVIO.PCM.PCMInterfaces.CDSInterfaces.TypeData;
using DRAVEVIO.PCM.Data.EnumTypes;
using DRAVEVIO.PCM.PCMInterfaces.Tools.IEDUM;
using DRAVEVIO.PCM.PCMInterfaces.Tools.SMTInterfaces.SMTCapability;
using DRAVEVIO.PCM.PCMInterfaces.Tools.SMTInterfaces;



namespace DRAVEVIO.PCM.ObjectTypes.FI {
	#region TigerObject

	public partial class TigerObject : GlobalizedObject, IPCMObjectType_v2 {

		#region MediumDeviceEditorLCT_v1---------------------------------------------------

		#region Verbs----------------------------------------------------------------

        /// <summary>
        /// Debug verb that reports collected timings, then loads and optionally displays the CDS
        /// type data for e.Nso. Any exception from type data initialisation or from building the
        /// report is caught at the end and shown as a single "Getting CDS typedata failed" message
        /// box.
        /// </summary>
        private void getProps_Click(System.Object sender, PCMVerbEventArgs e)
        {
            // The timing fields hold ticks, and a tick is 100 ns, so integer division by
            // TicksPerMillisecond (10,000) gives whole milliseconds, truncated; for example,
            // 25,004,999 ticks become 2500 ms.
            long extraMenuBuildingMs = extraMenuBuilding / TimeSpan.TicksPerMillisecond;
            long fileReadTimeMs = fileReadTime / TimeSpan.TicksPerMillisecond;
            long parameterTypeDataReadingMs = parameterTypeDataReading / TimeSpan.TicksPerMillisecond;
            long menuTypeDataReadingMs = menuTypeDataReading / TimeSpan.TicksPerMillisecond;
            long parameterReaderReadingMs = parameterReaderReading / TimeSpan.TicksPerMillisecond;
            long menuBuildingMs = menuBuilding / TimeSpan.TicksPerMillisecond;
            // The configuration data server comes from the kernel's service tool registry by name,
            // and the cast assumes that service implements IPCMConfigurationDataServer.
            IPCMConfigurationDataServer configData = (IPCMConfigurationDataServer)e.Nso.Kernel.GetServiceTool("ConfigurationDataServer");
            // Removing the handler before adding it keeps the handler registered only once on this
            // event, however often the verb is run.
            configData.CDSResyncControlsEvent -= new CDSResyncControlsEventHandler(cds_CDSResyncControlsEvent);
            configData.CDSResyncControlsEvent += new CDSResyncControlsEventHandler(cds_CDSResyncControlsEvent);
			// Only the first message carries the object name and the Nso caption; the following
			// lines are sent with the Debug category alone.
			new PCMToolMessage("Times used on this PCM session for this object for collecting parameter typedata:", Category.Debug, Name, e.Nso.Caption);
			new PCMToolMessage("File access took: " + fileReadTimeMs + "ms.", Category.Debug);
			new PCMToolMessage("Extra menu bulding took: " + extraMenuBuildingMs + "ms.", Category.Debug);
			new PCMToolMessage("Parameter type data reading took: " + parameterTypeDataReadingMs + "ms.", Category.Debug);
			new PCMToolMessage("Menu type data reading took: " + menuTypeDataReadingMs + "ms.", Category.Debug);
			new PCMToolMessage("Parameter reader reading took: " + parameterReaderReadingMs + "ms.", Category.Debug);
			new PCMToolMessage("Menu builder took: " + menuBuildingMs + "ms.", Category.Debug);
            // The outer and inner loop counters are reported as raw counts, not times.
            new PCMToolMessage("Parameter outer loop: " + parameterLooperCount + " Parameter inner loop: " + parameterInnerLooperCount, Category.Debug);
            new PCMToolMessage("Menu outer loop: " + menuLooperCount + " Menu inner loop: " + menuInnerLooperCount, Category.Debug);
            // Each call builds the type data anew through InitializeTypeData, so the listing
            // reflects the current state rather than a cached earlier report.
            IPCMCDSTypeData typeData = GetCDSTypeData(e.Nso);
            try
            {
                typeData.InitializeTypeData(e.Nso);
                // The question is asked only after initialisation succeeded; choosing No ends the
                // verb without showing anything more.
                DialogResult r = MessageBox.Show("Want to see the results?", "Got data!", MessageBoxButtons.YesNo);
                // Maps each TypeObjectId string to a label such as "HWModule X" for the first
                // object that used it. A later object with the same id is not added and is instead
                // reported in guidTestStr beside that first label.
                Dictionary<string, string> idCheckCollection = new Dictionary<string, string>();

                // These stay null unless some module has both binary input and output bitmaps, in
                // which case they hold the bitmaps of the last such module met across all
                // housings.
                Bitmap bia = null;
                Bitmap boa = null;
                if (r == DialogResult.Yes)
                {
                    string housingsStr = "TypeData incluided following housings:\n";
                    string HWModuelsStr = "Typedata included following HW modules:\n";
                    string appFuncStr = "Typedata included following Application functions:\n";
                    string sysFuncStr = "Typedata included following System functions:\n";
                    string guidTestStr = "Following guids collided:";
                    // Housings are only listed; their ids are not entered into the collision
                    // check.
                    foreach (IHousingType ht in typeData.HousingTypes.Values)
                    {
                        housingsStr = housingsStr + "Name: " + ht.Name + ", Desc: " + ht.Description + ", NumberOfSLots: " + ht.NumberOfSlots + "\n";
                        housingsStr = housingsStr + "\tModuleTypes:\n";
                        foreach (IHardwareModuleType hwmt in ht.ModuleTypes)
                        {
                            IHardwareModuleType tigerm = hwmt;
                            // The try around each module means a module whose properties throw is
                            // silently left out of the housing listing, and listing continues with
                            // the next module.
                            try
                            {
                                // A module counts as having bitmaps only if both the input and the
                                // output bitmap are present; with only one of them it is listed as
                                // "BIPath: null".
                                if (tigerm.HwModuleBitmapBinaryInputs != null && tigerm.HwModuleBitmapBinaryOutputs != null)
                                {
                                    housingsStr = housingsStr + "\tName: " + tigerm.Name + ", Desc: " + tigerm.Description + ", FunctionType: " + tigerm.FunctionType.Name + ", VariantName: " + tigerm.VariantName + ", Type: " + tigerm.Type +
                                        ", BIPath: found something\n";
                                    bia = tigerm.HwModuleBitmapBinaryInputs;
                                    boa = tigerm.HwModuleBitmapBinaryOutputs;
                                }
                                else
                                {
                                    housingsStr = housingsStr + "\tName: " + tigerm.Name + ", Desc: " + tigerm.Description + ", FunctionType: " + tigerm.FunctionType.Name + ", VariantName: " + tigerm.VariantName + ", Type: " + tigerm.Type +
                                        ", BIPath: null\n";
                                }
                            }
                            catch
                            {
                            }
                        }
                        // Each slot configuration is written as the module type and its position
                        // within the housing.
                        housingsStr = housingsStr + "\tValidHousingConfigurations:\n";
                        foreach (DRAVEVIO.PCM.PCMInterfaces.CDSInterfaces.TypeData.ISlotConfigurationDescriptor scd in ht.ValidHousingConfigurations)
                        {
                            housingsStr = housingsStr + "\tHWModuleType: " + scd.HwModuleType + ", Position: " + scd.Position + "\n";
                        }
                    }
                    // Entries are cast to IHardwareModuleType, so a value of any other type ends
                    // the report through the outer catch.
                    foreach (object o in typeData.HardwareModuleTypes.Values)
                    {
                        IHardwareModuleType tigerm = (IHardwareModuleType)o;

                        // FunctionType may be null here, so the text "null" is printed in its
                        // place; the housing loop above reads FunctionType.Name without this
                        // guard.
                        string type = "null";
                        if (tigerm.FunctionType != null)
                            type = tigerm.FunctionType.Name;
                        HWModuelsStr = HWModuelsStr + "Name: " + tigerm.Name + ", Desc: " + tigerm.Description + ", InternalTypeName: " + tigerm.InternalTypeName + ", FunctionType: " + type
                            + ", VariantName: " + tigerm.VariantName + ", Type: " + tigerm.Type + "\n";
                        HWModuelsStr = HWModuelsStr + "\tBinaryInput Channels:\n";
                        // The collision check runs on the module itself, then on its input
                        // channels, then on its output channels, so the earlier-registered object
                        // is the one named as the second party of a collision.
                        if (idCheckCollection.ContainsKey(tigerm.TypeObjectId.ToString())) guidTestStr = guidTestStr + "\nSame guids in HWModule " + tigerm.InternalTypeName + " and " + idCheckCollection[tigerm.TypeObjectId.ToString()];
                        else idCheckCollection.Add(tigerm.TypeObjectId.ToString(), "HWModule " + tigerm.InternalTypeName);
                        foreach (IChannelType tigerc in tigerm.BinaryInputChannelTypeDescriptors)
                        {
                            HWModuelsStr = HWModuelsStr + "\tChannel name: " + tigerc.Name + ", Desc: " + tigerc.Description + ", InternalTypeName: " + tigerc.InternalTypeName
                            + ", Direction: " + tigerc.Direction.ToString() + "\n";
                            if (idCheckCollection.ContainsKey(tigerc.TypeObjectId.ToString())) guidTestStr = guidTestStr + "\nSame guids in HWChannel " + tigerc.InternalTypeName + " and " + idCheckCollection[tigerc.TypeObjectId.ToString()];
                            else idCheckCollection.Add(tigerc.TypeObjectId.ToString(), "HWChannel " + tigerc.InternalTypeName);
                        }
                        HWModuelsStr = HWModuelsStr + "\tBinaryOutput Channels:\n";
                        foreach (IChannelType tigerc in tigerm.BinaryOutputChannelTypeDescriptors)
                        {
                            HWModuelsStr = HWModuelsStr + "\tChannel name: " + tigerc.Name + ", Desc: " + tigerc.Description + ", InternalTypeName: " + tigerc.InternalTypeName
                            + ", Direction: " + tigerc.Direction.ToString() + "\n";
                            if (idCheckCollection.ContainsKey(tigerc.TypeObjectId.ToString())) guidTestStr = guidTestStr + "\nSame guids in HWChannel " + tigerc.InternalTypeName + " and " + idCheckCollection[tigerc.TypeObjectId.ToString()];
                            else idCheckCollection.Add(tigerc.TypeObjectId.ToString(), "HWChannel " + tigerc.InternalTypeName);
                        }
                    }
                    // Function blocks and their signals share the same id dictionary as modules
                    // and channels, so a function block whose id equals a channel's id is reported
                    // too.
                    foreach (IFunctionBlockType fbt in typeData.FunctionBlockTypes.Values)
                    {
                        if (idCheckCollection.ContainsKey(fbt.TypeObjectId.ToString())) guidTestStr = guidTestStr + "\nSame guids in FunctionType " + fbt.InternalTypeName + " and " + idCheckCollection[fbt.TypeObjectId.ToString()];
                        else idCheckCollection.Add(fbt.TypeObjectId.ToString(), "FunctionType " + fbt.InternalTypeName);
                        // IsSystemFunction decides which of the two listings a block and its
                        // signals go to; both branches build the same line format.
                        if (fbt.IsSystemFunction)
                        {
                            sysFuncStr = sysFuncStr + "Name: " + fbt.Name + ", Desc: " + fbt.Description + ", InternalTypeName: " + fbt.InternalTypeName + ", Visibility: " + fbt.Visibility
                                + ", StructurePath: " + fbt.StructurePath + ", Category: " + fbt.CategoryName + ", Rev: " + fbt.Version + ", Id: " + fbt.TypeObjectId + "\n";
                            foreach (ISignalType st in fbt.SignalTypeDescriptors)
                            {
                                sysFuncStr = sysFuncStr + "\tSignal name: " + st.Name + ", Desc: " + st.Description + ", InternalTypeName: " + st.InternalTypeName
                            + ", Direction: " + st.Direction.ToString() + ", Visibility: " + st.Visibility + ", Quantity: " + st.Quantity + ", Id: " + st.TypeObjectId + "\n";
                                if (idCheckCollection.ContainsKey(st.TypeObjectId.ToString())) guidTestStr = guidTestStr + "\nSame guids in Signal " + st.InternalTypeName + " and " + idCheckCollection[st.TypeObjectId.ToString()];
                                else idCheckCollection.Add(st.TypeObjectId.ToString(), "Signal " + st.InternalTypeName);
                            }
                        }
                        else
                        {
                            appFuncStr = appFuncStr + "Name: " + fbt.Name + ", Desc: " + fbt.Description + ", InternalTypeName: " + fbt.InternalTypeName + ", Visibility: " + fbt.Visibility
                                + ", StructurePath: " + fbt.StructurePath + ", Category: " + fbt.CategoryName + ", Rev: " + fbt.Version + ", Id: " + fbt.TypeObjectId + "\n";
                            foreach (ISignalType st in fbt.SignalTypeDescriptors)
                            {
                                appFuncStr = appFuncStr + "\tSignal name: " + st.Name + ", Desc: " + st.Description + ", InternalTypeName: " + st.InternalTypeName
                            + ", Direction: " + st.Direction.ToString() + ", Visibility: " + st.Visibility + ", Quantity: " + st.Quantity + ", Id: " + st.TypeObjectId + "\n";
                                if (idCheckCollection.ContainsKey(st.TypeObjectId.ToString())) guidTestStr = guidTestStr + "\nSame guids in Signal " + st.InternalTypeName + " and " + idCheckCollection[st.TypeObjectId.ToString()];
                                else idCheckCollection.Add(st.TypeObjectId.ToString(), "Signal " + st.InternalTypeName);
                            }
                        }
                    }
                    // missingLocalizations is a field that this verb only appends to, so each run
                    // adds another header and another copy of the missing descriptions after the
                    // text already gathered.
                    missingLocalizations += "\n\nMissing FB descs:\n";
                    // The frame version picks the dispatcher class to cast to. For example, 2.4
                    // and 3.0 use the _v3 dispatcher, while 2.3 and 1.9 use the older one. If
                    // typeData is not of the chosen class, the cast throws and the outer catch
                    // reports it.
                    if (e.Nso.Kernel.PCMFrameVersion.Major > 2 || (e.Nso.Kernel.PCMFrameVersion.Major >= 2 && e.Nso.Kernel.PCMFrameVersion.Minor >= 4))
                    {
                        foreach (string fb in ((Tiger.CDS.CDSTypeDataDispatcher_v3)typeData).missingFBDescs)
                        {
                            missingLocalizations += fb + "\n";
                        }
                    }
                    else
                    {
                        foreach (string fb in ((Tiger.CDS.CDSTypeDataDispatcher)typeData).missingFBDescs)
                        {
                            missingLocalizations += fb + "\n";
                        }
                    }
                    // The results window is built in code: a filling rich text box for the report
                    // and three top-docked picture boxes for the device bitmap and the last found
                    // binary input and output module bitmaps.
                    Form f = new Form();
                    RichTextBox rtb = new RichTextBox();
                    PictureBox pb = new PictureBox();
                    PictureBox pbi = new PictureBox();
                    PictureBox pbo = new PictureBox();

                    // The device bitmap comes from the IED type descriptor, while bia and boa may
                    // still be null, which leaves those picture boxes empty.
                    pb.Image = (Image)typeData.IEDTypeDescriptor.IedBitmap;
                    pbi.Image = (Image)bia;
                    pbo.Image = (Image)boa;
                    rtb.ScrollBars = RichTextBoxScrollBars.Both;
                    // The sections are joined in a fixed order: housings, modules, application
                    // functions, system functions, id collisions, and missing localizations.
                    rtb.AppendText("Type data getting results: \n" + housingsStr + "\n" + HWModuelsStr + "\n" + appFuncStr + "\n" + sysFuncStr + "\n" + guidTestStr + missingLocalizations);
                    rtb.Dock = DockStyle.Fill;
                    pb.Dock = DockStyle.Top;
                    pbi.Dock = DockStyle.Top;
                    pbo.Dock = DockStyle.Top;
                    f.Controls.Add(rtb);
                    f.Controls.Add(pb);
                    f.Controls.Add(pbi);
                    f.Controls.Add(pbo);
                    // ShowDialog blocks until the window is closed, after which the form and its
                    // controls are disposed.
                    f.ShowDialog();
                    f.Dispose();

                }
            }
            catch (Exception x)
            {
                // Only the exception message is shown, without type or stack trace.
                MessageBox.Show("Getting CDS typedata failed.\n" + x.Message);
            }
        }

        /// <summary>
        /// Debug verb that exercises CommunicationHelper's file read and write against the IED of
        /// e.Nso, with the direction chosen by the user.
        /// </summary>
        private void ftpTest_Click(System.Object sender, PCMVerbEventArgs e)
        {
            // The initial Cancel is overwritten by the message box result; any answer other than
            // Yes or No does nothing.
            DialogResult r = DialogResult.Cancel;
            OpenFileDialog fileNameDialog = new OpenFileDialog();

            fileNameDialog.Title = "Local File.";
            fileNameDialog.FilterIndex = 0;
            CommunicationHelper ch = new CommunicationHelper();
            // Button3 (Cancel) is the default, so pressing Enter leaves without any transfer.
            r = MessageBox.Show("This is a test for FTP client implementation.\n\nYes-button will try to Download REF615.xml from IED to chosen location.\n\nNo-button will try to upload chosen file to htdocs directory in target.\n\nCancel-button will... doh, cancel of course.", "FTP Client Test", MessageBoxButtons.YesNoCancel, MessageBoxIcon.Hand, MessageBoxDefaultButton.Button3);
            if (r == DialogResult.Yes)
            {
                // For the read, only the folder of the chosen file is used. For example, picking
                // D:\tmp\a.txt saves the device file as D:\tmp\REF615.xml.
                if (fileNameDialog.ShowDialog() == DialogResult.OK)
                {
                    bool success = false;
                    // The return value is the only result checked; success or failure is reported
                    // in a message box.
                    success = ch.ReadFileFromIED(e.Nso, System.IO.Path.Combine(Path.GetDirectoryName(fileNameDialog.FileName),"REF615.xml"), "<ftp-user>", "<ftp-password>", false);
                    if (success) MessageBox.Show("File was read succesfully :)", "Read succeeded");
                    else MessageBox.Show("Read failed :(", "Read Failed");

                }
            }
            else if (r == DialogResult.No)
            {
                // For the write, the chosen local file is the source, and its bare file name is
                // combined with C:\htdocs to form the target path.
                if (fileNameDialog.ShowDialog() == DialogResult.OK)
                {
                    bool success = false;
                    // The target path is C:\htdocs plus the local file name, so picking
                    // D:\x\index.html yields C:\htdocs\index.html on the device side.
                    success = ch.WriteFileToIED(e.Nso, System.IO.Path.Combine("C:\\htdocs", Path.GetFileName(fileNameDialog.FileName)), fileNameDialog.FileName, "<ftp-user>", "<ftp-upload-password>", true);
                    if (success) MessageBox.Show("File was Written succesfully :)", "Write succeeded");
                    else MessageBox.Show("Write failed :(", "Write Failed");
                }
            }
        }
		#endregion

		#endregion
	}
	#endregion
}
