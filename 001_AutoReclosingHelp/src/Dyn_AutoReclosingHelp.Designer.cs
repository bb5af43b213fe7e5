namespace AutoReclosingHelp {
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "2.0.0.0")]
    [System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    internal class Dyn_AutoReclosingHelp {
        private static System.Resources.ResourceManager resourceMan;
        private static System.Globalization.CultureInfo resourceCulture;
        [System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        internal Dyn_AutoReclosingHelp() {
        }
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    System.Resources.ResourceManager temp = new System.Resources.ResourceManager("AutoReclosingHelp.Dyn_AutoReclosingHelp", typeof(Dyn_AutoReclosingHelp).Assembly);
                    resourceMan = temp;
                }
                return resourceMan;
            }
        }
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static System.Globalization.CultureInfo Culture {
            get {
                return resourceCulture;
            }
            set {
                resourceCulture = value;
            }
        }
        internal static string aboutDialogTitle {
            get {
                return ResourceManager.GetString("aboutDialogTitle", resourceCulture);
            }
        }
        internal static string aboutMenuItem {
            get {
                return ResourceManager.GetString("aboutMenuItem", resourceCulture);
            }
        }
        internal static string addCommentToColumnHeader {
            get {
                return ResourceManager.GetString("addCommentToColumnHeader", resourceCulture);
            }
        }
        internal static string allowShotJump {
            get {
                return ResourceManager.GetString("allowShotJump", resourceCulture);
            }
        }
        internal static System.Drawing.Bitmap allowShotJumpImage {
            get {
                object obj = ResourceManager.GetObject("allowShotJumpImage", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        internal static string alwaysOnTopMenuItem {
            get {
                return ResourceManager.GetString("alwaysOnTopMenuItem", resourceCulture);
            }
        }
        internal static string blockingChartTitle {
            get {
                return ResourceManager.GetString("blockingChartTitle", resourceCulture);
            }
        }
        internal static System.Drawing.Bitmap buildingBlocks {
            get {
                object obj = ResourceManager.GetObject("buildingBlocks", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        internal static string buildingBlockSettingsColumnCaption {
            get {
                return ResourceManager.GetString("buildingBlockSettingsColumnCaption", resourceCulture);
            }
        }
        internal static string buildingBlockSettingsLabelText {
            get {
                return ResourceManager.GetString("buildingBlockSettingsLabelText", resourceCulture);
            }
        }
        internal static string buildingBlockSettingsRowCaption1 {
            get {
                return ResourceManager.GetString("buildingBlockSettingsRowCaption1", resourceCulture);
            }
        }
        internal static string buildingBlockSettingsRowCaption2 {
            get {
                return ResourceManager.GetString("buildingBlockSettingsRowCaption2", resourceCulture);
            }
        }
        internal static string buildingBlockSettingsRowCaption3 {
            get {
                return ResourceManager.GetString("buildingBlockSettingsRowCaption3", resourceCulture);
            }
        }
        internal static string buildingBlockSettingsRowCaption4 {
            get {
                return ResourceManager.GetString("buildingBlockSettingsRowCaption4", resourceCulture);
            }
        }
        internal static string buildingBlockSettingsRowCaption5 {
            get {
                return ResourceManager.GetString("buildingBlockSettingsRowCaption5", resourceCulture);
            }
        }
        internal static string buildingBlockSettingsRowCaption6 {
            get {
                return ResourceManager.GetString("buildingBlockSettingsRowCaption6", resourceCulture);
            }
        }
        internal static string buildingBlockSettingsRowCaption7 {
            get {
                return ResourceManager.GetString("buildingBlockSettingsRowCaption7", resourceCulture);
            }
        }
        internal static string buildingBlockSettingsRowHeaderTooltip1 {
            get {
                return ResourceManager.GetString("buildingBlockSettingsRowHeaderTooltip1", resourceCulture);
            }
        }
        internal static string buildingBlockSettingsRowHeaderTooltip2 {
            get {
                return ResourceManager.GetString("buildingBlockSettingsRowHeaderTooltip2", resourceCulture);
            }
        }
        internal static string buildingBlockSettingsRowHeaderTooltip3 {
            get {
                return ResourceManager.GetString("buildingBlockSettingsRowHeaderTooltip3", resourceCulture);
            }
        }
        internal static string buildingBlockSettingsRowHeaderTooltip4 {
            get {
                return ResourceManager.GetString("buildingBlockSettingsRowHeaderTooltip4", resourceCulture);
            }
        }
        internal static string buildingBlockSettingsRowHeaderTooltip5 {
            get {
                return ResourceManager.GetString("buildingBlockSettingsRowHeaderTooltip5", resourceCulture);
            }
        }
        internal static string buildingBlockSettingsRowHeaderTooltip6 {
            get {
                return ResourceManager.GetString("buildingBlockSettingsRowHeaderTooltip6", resourceCulture);
            }
        }
        internal static string buildingBlockSettingsRowHeaderTooltip7 {
            get {
                return ResourceManager.GetString("buildingBlockSettingsRowHeaderTooltip7", resourceCulture);
            }
        }
        internal static string cancelButtonText {
            get {
                return ResourceManager.GetString("cancelButtonText", resourceCulture);
            }
        }
        internal static string chartsTabPageTitle {
            get {
                return ResourceManager.GetString("chartsTabPageTitle", resourceCulture);
            }
        }
        internal static System.Drawing.Bitmap checkedIcon {
            get {
                object obj = ResourceManager.GetObject("checkedIcon", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        internal static string checkPrinterSettings {
            get {
                return ResourceManager.GetString("checkPrinterSettings", resourceCulture);
            }
        }
        internal static string columnHeaderCommentDialogTitle {
            get {
                return ResourceManager.GetString("columnHeaderCommentDialogTitle", resourceCulture);
            }
        }
        internal static string commentBoxText {
            get {
                return ResourceManager.GetString("commentBoxText", resourceCulture);
            }
        }
        internal static string confirmSampleFileDeleteCaption {
            get {
                return ResourceManager.GetString("confirmSampleFileDeleteCaption", resourceCulture);
            }
        }
        internal static string confirmSampleFileDeleteText {
            get {
                return ResourceManager.GetString("confirmSampleFileDeleteText", resourceCulture);
            }
        }
        internal static string confirmSampleFilesDeleteCaption {
            get {
                return ResourceManager.GetString("confirmSampleFilesDeleteCaption", resourceCulture);
            }
        }
        internal static string confirmSampleFilesDeleteText {
            get {
                return ResourceManager.GetString("confirmSampleFilesDeleteText", resourceCulture);
            }
        }
        internal static string DarrecDocMenuItem {
            get {
                return ResourceManager.GetString("DarrecDocMenuItem", resourceCulture);
            }
        }
        internal static string darrecDocOpenFailed {
            get {
                return ResourceManager.GetString("darrecDocOpenFailed", resourceCulture);
            }
        }
        internal static string deleteButtonText {
            get {
                return ResourceManager.GetString("deleteButtonText", resourceCulture);
            }
        }
        internal static string deleteMenuItem {
            get {
                return ResourceManager.GetString("deleteMenuItem", resourceCulture);
            }
        }
        internal static string deleteSampleDialogTitle {
            get {
                return ResourceManager.GetString("deleteSampleDialogTitle", resourceCulture);
            }
        }
        internal static string deleteSampleError {
            get {
                return ResourceManager.GetString("deleteSampleError", resourceCulture);
            }
        }
        internal static string deleteSampleMenuItem {
            get {
                return ResourceManager.GetString("deleteSampleMenuItem", resourceCulture);
            }
        }
        internal static string error {
            get {
                return ResourceManager.GetString("error", resourceCulture);
            }
        }
        internal static string exitMenuItem {
            get {
                return ResourceManager.GetString("exitMenuItem", resourceCulture);
            }
        }
        internal static string fileMenuItem {
            get {
                return ResourceManager.GetString("fileMenuItem", resourceCulture);
            }
        }
        internal static string fileName {
            get {
                return ResourceManager.GetString("fileName", resourceCulture);
            }
        }
        internal static string gettingStartedButtonText {
            get {
                return ResourceManager.GetString("gettingStartedButtonText", resourceCulture);
            }
        }
        internal static string gettingStartedDialogTitle {
            get {
                return ResourceManager.GetString("gettingStartedDialogTitle", resourceCulture);
            }
        }
        internal static string gettingStartedHTMLCaption1 {
            get {
                return ResourceManager.GetString("gettingStartedHTMLCaption1", resourceCulture);
            }
        }
        internal static string gettingStartedHTMLCaption2 {
            get {
                return ResourceManager.GetString("gettingStartedHTMLCaption2", resourceCulture);
            }
        }
        internal static string gettingStartedHTMLCaption3 {
            get {
                return ResourceManager.GetString("gettingStartedHTMLCaption3", resourceCulture);
            }
        }
        internal static string gettingStartedHTMLCaption4 {
            get {
                return ResourceManager.GetString("gettingStartedHTMLCaption4", resourceCulture);
            }
        }
        internal static string gettingStartedHTMLChapter1_Block1 {
            get {
                return ResourceManager.GetString("gettingStartedHTMLChapter1_Block1", resourceCulture);
            }
        }
        internal static string gettingStartedHTMLChapter1_Block2 {
            get {
                return ResourceManager.GetString("gettingStartedHTMLChapter1_Block2", resourceCulture);
            }
        }
        internal static string gettingStartedHTMLChapter1_Block3 {
            get {
                return ResourceManager.GetString("gettingStartedHTMLChapter1_Block3", resourceCulture);
            }
        }
        internal static string gettingStartedHTMLChapter1_Block4 {
            get {
                return ResourceManager.GetString("gettingStartedHTMLChapter1_Block4", resourceCulture);
            }
        }
        internal static string gettingStartedHTMLChapter1_Block5 {
            get {
                return ResourceManager.GetString("gettingStartedHTMLChapter1_Block5", resourceCulture);
            }
        }
        internal static string gettingStartedHTMLChapter2_Block1 {
            get {
                return ResourceManager.GetString("gettingStartedHTMLChapter2_Block1", resourceCulture);
            }
        }
        internal static string gettingStartedHTMLChapter2_Block2 {
            get {
                return ResourceManager.GetString("gettingStartedHTMLChapter2_Block2", resourceCulture);
            }
        }
        internal static string gettingStartedHTMLChapter2_Block3 {
            get {
                return ResourceManager.GetString("gettingStartedHTMLChapter2_Block3", resourceCulture);
            }
        }
        internal static string gettingStartedHTMLChapter3_Block1 {
            get {
                return ResourceManager.GetString("gettingStartedHTMLChapter3_Block1", resourceCulture);
            }
        }
        internal static string gettingStartedHTMLChapter4_Block1 {
            get {
                return ResourceManager.GetString("gettingStartedHTMLChapter4_Block1", resourceCulture);
            }
        }
        internal static string gettingStartedHTMLChapter4_Block2 {
            get {
                return ResourceManager.GetString("gettingStartedHTMLChapter4_Block2", resourceCulture);
            }
        }
        internal static string gettingStartedHTMLChapter4_Block3 {
            get {
                return ResourceManager.GetString("gettingStartedHTMLChapter4_Block3", resourceCulture);
            }
        }
        internal static string gettingStartedHTMLChapter4_Block4 {
            get {
                return ResourceManager.GetString("gettingStartedHTMLChapter4_Block4", resourceCulture);
            }
        }
        internal static string gettingStartedHTMLChapter4_Block5 {
            get {
                return ResourceManager.GetString("gettingStartedHTMLChapter4_Block5", resourceCulture);
            }
        }
        internal static string gettingStartedHTMLChapter4_Block6 {
            get {
                return ResourceManager.GetString("gettingStartedHTMLChapter4_Block6", resourceCulture);
            }
        }
        internal static string gettingStartedHTMLChapter4_Block7 {
            get {
                return ResourceManager.GetString("gettingStartedHTMLChapter4_Block7", resourceCulture);
            }
        }
        internal static string gettingStartedHTMLChapter4_Block8 {
            get {
                return ResourceManager.GetString("gettingStartedHTMLChapter4_Block8", resourceCulture);
            }
        }
        internal static string gettingStartedHTMLChapter4_Block9 {
            get {
                return ResourceManager.GetString("gettingStartedHTMLChapter4_Block9", resourceCulture);
            }
        }
        internal static string gettingStartedMenuItem {
            get {
                return ResourceManager.GetString("gettingStartedMenuItem", resourceCulture);
            }
        }
        internal static System.Drawing.Bitmap helpIcon {
            get {
                object obj = ResourceManager.GetObject("helpIcon", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        internal static string helpMenuItem {
            get {
                return ResourceManager.GetString("helpMenuItem", resourceCulture);
            }
        }
        internal static System.Drawing.Bitmap initBlkSettings {
            get {
                object obj = ResourceManager.GetObject("initBlkSettings", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        internal static string initiationAndBlockingChartColumnCaption1 {
            get {
                return ResourceManager.GetString("initiationAndBlockingChartColumnCaption1", resourceCulture);
            }
        }
        internal static string initiationAndBlockingChartColumnCaption2 {
            get {
                return ResourceManager.GetString("initiationAndBlockingChartColumnCaption2", resourceCulture);
            }
        }
        internal static string initiationAndBlockingChartColumnCaption3 {
            get {
                return ResourceManager.GetString("initiationAndBlockingChartColumnCaption3", resourceCulture);
            }
        }
        internal static string initiationAndBlockingChartColumnCaption4 {
            get {
                return ResourceManager.GetString("initiationAndBlockingChartColumnCaption4", resourceCulture);
            }
        }
        internal static string initiationAndBlockingChartColumnCaption5 {
            get {
                return ResourceManager.GetString("initiationAndBlockingChartColumnCaption5", resourceCulture);
            }
        }
        internal static string initiationChartTitle {
            get {
                return ResourceManager.GetString("initiationChartTitle", resourceCulture);
            }
        }
        internal static string initSettingsColumnCaption1 {
            get {
                return ResourceManager.GetString("initSettingsColumnCaption1", resourceCulture);
            }
        }
        internal static string initSettingsColumnCaption2 {
            get {
                return ResourceManager.GetString("initSettingsColumnCaption2", resourceCulture);
            }
        }
        internal static string initSettingsColumnCaption3 {
            get {
                return ResourceManager.GetString("initSettingsColumnCaption3", resourceCulture);
            }
        }
        internal static string initSettingsColumnCaption4 {
            get {
                return ResourceManager.GetString("initSettingsColumnCaption4", resourceCulture);
            }
        }
        internal static string initSettingsColumnCaption5 {
            get {
                return ResourceManager.GetString("initSettingsColumnCaption5", resourceCulture);
            }
        }
        internal static string initSettingsColumnCaption6 {
            get {
                return ResourceManager.GetString("initSettingsColumnCaption6", resourceCulture);
            }
        }
        internal static string initSettingsColumnCaption7 {
            get {
                return ResourceManager.GetString("initSettingsColumnCaption7", resourceCulture);
            }
        }
        internal static string initSettingsColumnHeaderTooltip1 {
            get {
                return ResourceManager.GetString("initSettingsColumnHeaderTooltip1", resourceCulture);
            }
        }
        internal static string initSettingsColumnHeaderTooltip2 {
            get {
                return ResourceManager.GetString("initSettingsColumnHeaderTooltip2", resourceCulture);
            }
        }
        internal static string initSettingsColumnHeaderTooltip3 {
            get {
                return ResourceManager.GetString("initSettingsColumnHeaderTooltip3", resourceCulture);
            }
        }
        internal static string initSettingsColumnHeaderTooltip4 {
            get {
                return ResourceManager.GetString("initSettingsColumnHeaderTooltip4", resourceCulture);
            }
        }
        internal static string initSettingsColumnHeaderTooltip5 {
            get {
                return ResourceManager.GetString("initSettingsColumnHeaderTooltip5", resourceCulture);
            }
        }
        internal static string initSettingsColumnHeaderTooltip6 {
            get {
                return ResourceManager.GetString("initSettingsColumnHeaderTooltip6", resourceCulture);
            }
        }
        internal static string initSettingsLabelText {
            get {
                return ResourceManager.GetString("initSettingsLabelText", resourceCulture);
            }
        }
        internal static string initSettingsRowCaption1 {
            get {
                return ResourceManager.GetString("initSettingsRowCaption1", resourceCulture);
            }
        }
        internal static string initSettingsRowCaption10 {
            get {
                return ResourceManager.GetString("initSettingsRowCaption10", resourceCulture);
            }
        }
        internal static string initSettingsRowCaption11 {
            get {
                return ResourceManager.GetString("initSettingsRowCaption11", resourceCulture);
            }
        }
        internal static string initSettingsRowCaption12 {
            get {
                return ResourceManager.GetString("initSettingsRowCaption12", resourceCulture);
            }
        }
        internal static string initSettingsRowCaption13 {
            get {
                return ResourceManager.GetString("initSettingsRowCaption13", resourceCulture);
            }
        }
        internal static string initSettingsRowCaption14 {
            get {
                return ResourceManager.GetString("initSettingsRowCaption14", resourceCulture);
            }
        }
        internal static string initSettingsRowCaption2 {
            get {
                return ResourceManager.GetString("initSettingsRowCaption2", resourceCulture);
            }
        }
        internal static string initSettingsRowCaption3 {
            get {
                return ResourceManager.GetString("initSettingsRowCaption3", resourceCulture);
            }
        }
        internal static string initSettingsRowCaption4 {
            get {
                return ResourceManager.GetString("initSettingsRowCaption4", resourceCulture);
            }
        }
        internal static string initSettingsRowCaption5 {
            get {
                return ResourceManager.GetString("initSettingsRowCaption5", resourceCulture);
            }
        }
        internal static string initSettingsRowCaption6 {
            get {
                return ResourceManager.GetString("initSettingsRowCaption6", resourceCulture);
            }
        }
        internal static string initSettingsRowCaption7 {
            get {
                return ResourceManager.GetString("initSettingsRowCaption7", resourceCulture);
            }
        }
        internal static string initSettingsRowCaption8 {
            get {
                return ResourceManager.GetString("initSettingsRowCaption8", resourceCulture);
            }
        }
        internal static string initSettingsRowCaption9 {
            get {
                return ResourceManager.GetString("initSettingsRowCaption9", resourceCulture);
            }
        }
        internal static string initSettingsRowHeaderTooltip1 {
            get {
                return ResourceManager.GetString("initSettingsRowHeaderTooltip1", resourceCulture);
            }
        }
        internal static string initSettingsRowHeaderTooltip10 {
            get {
                return ResourceManager.GetString("initSettingsRowHeaderTooltip10", resourceCulture);
            }
        }
        internal static string initSettingsRowHeaderTooltip11 {
            get {
                return ResourceManager.GetString("initSettingsRowHeaderTooltip11", resourceCulture);
            }
        }
        internal static string initSettingsRowHeaderTooltip12 {
            get {
                return ResourceManager.GetString("initSettingsRowHeaderTooltip12", resourceCulture);
            }
        }
        internal static string initSettingsRowHeaderTooltip13 {
            get {
                return ResourceManager.GetString("initSettingsRowHeaderTooltip13", resourceCulture);
            }
        }
        internal static string initSettingsRowHeaderTooltip14 {
            get {
                return ResourceManager.GetString("initSettingsRowHeaderTooltip14", resourceCulture);
            }
        }
        internal static string initSettingsRowHeaderTooltip2 {
            get {
                return ResourceManager.GetString("initSettingsRowHeaderTooltip2", resourceCulture);
            }
        }
        internal static string initSettingsRowHeaderTooltip3 {
            get {
                return ResourceManager.GetString("initSettingsRowHeaderTooltip3", resourceCulture);
            }
        }
        internal static string initSettingsRowHeaderTooltip4 {
            get {
                return ResourceManager.GetString("initSettingsRowHeaderTooltip4", resourceCulture);
            }
        }
        internal static string initSettingsRowHeaderTooltip5 {
            get {
                return ResourceManager.GetString("initSettingsRowHeaderTooltip5", resourceCulture);
            }
        }
        internal static string initSettingsRowHeaderTooltip6 {
            get {
                return ResourceManager.GetString("initSettingsRowHeaderTooltip6", resourceCulture);
            }
        }
        internal static string initSettingsRowHeaderTooltip7 {
            get {
                return ResourceManager.GetString("initSettingsRowHeaderTooltip7", resourceCulture);
            }
        }
        internal static string initSettingsRowHeaderTooltip8 {
            get {
                return ResourceManager.GetString("initSettingsRowHeaderTooltip8", resourceCulture);
            }
        }
        internal static string initSettingsRowHeaderTooltip9 {
            get {
                return ResourceManager.GetString("initSettingsRowHeaderTooltip9", resourceCulture);
            }
        }
        internal static string newButtonText {
            get {
                return ResourceManager.GetString("newButtonText", resourceCulture);
            }
        }
        internal static System.Drawing.Bitmap newIcon {
            get {
                object obj = ResourceManager.GetObject("newIcon", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        internal static string newMenuItem {
            get {
                return ResourceManager.GetString("newMenuItem", resourceCulture);
            }
        }
        internal static string notInUse {
            get {
                return ResourceManager.GetString("notInUse", resourceCulture);
            }
        }
        internal static string okButtonText {
            get {
                return ResourceManager.GetString("okButtonText", resourceCulture);
            }
        }
        internal static string openGettingStartedError {
            get {
                return ResourceManager.GetString("openGettingStartedError", resourceCulture);
            }
        }
        internal static string openMenuItem {
            get {
                return ResourceManager.GetString("openMenuItem", resourceCulture);
            }
        }
        internal static string openSamplesDialogTitle {
            get {
                return ResourceManager.GetString("openSamplesDialogTitle", resourceCulture);
            }
        }
        internal static string openSamplesDropDownButtonText {
            get {
                return ResourceManager.GetString("openSamplesDropDownButtonText", resourceCulture);
            }
        }
        internal static string openSamplesError {
            get {
                return ResourceManager.GetString("openSamplesError", resourceCulture);
            }
        }
        internal static System.Drawing.Bitmap openSamplesIcon {
            get {
                object obj = ResourceManager.GetObject("openSamplesIcon", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        internal static System.Drawing.Icon PCM_Icon {
            get {
                object obj = ResourceManager.GetObject("PCM_Icon", resourceCulture);
                return ((System.Drawing.Icon)(obj));
            }
        }
        internal static string printButtonText {
            get {
                return ResourceManager.GetString("printButtonText", resourceCulture);
            }
        }
        internal static string printCaption1 {
            get {
                return ResourceManager.GetString("printCaption1", resourceCulture);
            }
        }
        internal static string printCaption2 {
            get {
                return ResourceManager.GetString("printCaption2", resourceCulture);
            }
        }
        internal static string printCaption3 {
            get {
                return ResourceManager.GetString("printCaption3", resourceCulture);
            }
        }
        internal static string printError {
            get {
                return ResourceManager.GetString("printError", resourceCulture);
            }
        }
        internal static System.Drawing.Bitmap printIcon {
            get {
                object obj = ResourceManager.GetObject("printIcon", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        internal static string printMenuItem {
            get {
                return ResourceManager.GetString("printMenuItem", resourceCulture);
            }
        }
        internal static string printPreviewButtonText {
            get {
                return ResourceManager.GetString("printPreviewButtonText", resourceCulture);
            }
        }
        internal static string printPreviewError {
            get {
                return ResourceManager.GetString("printPreviewError", resourceCulture);
            }
        }
        internal static System.Drawing.Bitmap printPreviewIcon {
            get {
                object obj = ResourceManager.GetObject("printPreviewIcon", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        internal static string printPreviewMenuItem {
            get {
                return ResourceManager.GetString("printPreviewMenuItem", resourceCulture);
            }
        }
        internal static string questionMark {
            get {
                return ResourceManager.GetString("questionMark", resourceCulture);
            }
        }
        internal static string sample {
            get {
                return ResourceManager.GetString("sample", resourceCulture);
            }
        }
        internal static string sampleAlreadyExistsConfirmation1 {
            get {
                return ResourceManager.GetString("sampleAlreadyExistsConfirmation1", resourceCulture);
            }
        }
        internal static string sampleAlreadyExistsConfirmation2 {
            get {
                return ResourceManager.GetString("sampleAlreadyExistsConfirmation2", resourceCulture);
            }
        }
        internal static string sampleSaved {
            get {
                return ResourceManager.GetString("sampleSaved", resourceCulture);
            }
        }
        internal static string samplesFileFilter {
            get {
                return ResourceManager.GetString("samplesFileFilter", resourceCulture);
            }
        }
        internal static string saveButtonText {
            get {
                return ResourceManager.GetString("saveButtonText", resourceCulture);
            }
        }
        internal static System.Drawing.Bitmap saveIcon {
            get {
                object obj = ResourceManager.GetObject("saveIcon", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        internal static string saveMenuItem {
            get {
                return ResourceManager.GetString("saveMenuItem", resourceCulture);
            }
        }
        internal static string saveSampleButtonText {
            get {
                return ResourceManager.GetString("saveSampleButtonText", resourceCulture);
            }
        }
        internal static string saveSampleDialogTitle {
            get {
                return ResourceManager.GetString("saveSampleDialogTitle", resourceCulture);
            }
        }
        internal static string saveSampleError {
            get {
                return ResourceManager.GetString("saveSampleError", resourceCulture);
            }
        }
        internal static string selectSamplesToBeDeleted {
            get {
                return ResourceManager.GetString("selectSamplesToBeDeleted", resourceCulture);
            }
        }
        internal static string showInitiationAndBlockingChartsMenuItem {
            get {
                return ResourceManager.GetString("showInitiationAndBlockingChartsMenuItem", resourceCulture);
            }
        }
        internal static string simulationCBBString {
            get {
                return ResourceManager.GetString("simulationCBBString", resourceCulture);
            }
        }
        internal static string simulationCBCloseString {
            get {
                return ResourceManager.GetString("simulationCBCloseString", resourceCulture);
            }
        }
        internal static string simulationCBOpenString {
            get {
                return ResourceManager.GetString("simulationCBOpenString", resourceCulture);
            }
        }
        internal static System.Drawing.Bitmap simulationCharts {
            get {
                object obj = ResourceManager.GetObject("simulationCharts", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        internal static string simulationFinalTripString {
            get {
                return ResourceManager.GetString("simulationFinalTripString", resourceCulture);
            }
        }
        internal static System.Drawing.Bitmap simulationGraph {
            get {
                object obj = ResourceManager.GetObject("simulationGraph", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        internal static string simulationPanelTabPageTitle {
            get {
                return ResourceManager.GetString("simulationPanelTabPageTitle", resourceCulture);
            }
        }
        internal static string simulationShotString {
            get {
                return ResourceManager.GetString("simulationShotString", resourceCulture);
            }
        }
        internal static string startTextLine1 {
            get {
                return ResourceManager.GetString("startTextLine1", resourceCulture);
            }
        }
        internal static string startTextLine10 {
            get {
                return ResourceManager.GetString("startTextLine10", resourceCulture);
            }
        }
        internal static string startTextLine11 {
            get {
                return ResourceManager.GetString("startTextLine11", resourceCulture);
            }
        }
        internal static string startTextLine2 {
            get {
                return ResourceManager.GetString("startTextLine2", resourceCulture);
            }
        }
        internal static string startTextLine3 {
            get {
                return ResourceManager.GetString("startTextLine3", resourceCulture);
            }
        }
        internal static string startTextLine4 {
            get {
                return ResourceManager.GetString("startTextLine4", resourceCulture);
            }
        }
        internal static string startTextLine5 {
            get {
                return ResourceManager.GetString("startTextLine5", resourceCulture);
            }
        }
        internal static string startTextLine6 {
            get {
                return ResourceManager.GetString("startTextLine6", resourceCulture);
            }
        }
        internal static string startTextLine7 {
            get {
                return ResourceManager.GetString("startTextLine7", resourceCulture);
            }
        }
        internal static string startTextLine8 {
            get {
                return ResourceManager.GetString("startTextLine8", resourceCulture);
            }
        }
        internal static string startTextLine9 {
            get {
                return ResourceManager.GetString("startTextLine9", resourceCulture);
            }
        }
        internal static string title {
            get {
                return ResourceManager.GetString("title", resourceCulture);
            }
        }
        internal static System.Drawing.Bitmap uncheckedIcon {
            get {
                object obj = ResourceManager.GetObject("uncheckedIcon", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        internal static string windowMenuItem {
            get {
                return ResourceManager.GetString("windowMenuItem", resourceCulture);
            }
        }
    }
}
