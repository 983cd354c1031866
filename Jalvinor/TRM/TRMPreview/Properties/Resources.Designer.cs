namespace Jalvinor.TRM.TRMPreview.Properties {
    using System;

    [System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "2.0.0.0")]
    internal class Resources {
        private static global::System.Resources.ResourceManager resourceMan;
        private static global::System.Globalization.CultureInfo resourceCulture;
        internal Resources() {
        }
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("Jalvinor.TRM.TRMPreview.Properties.Resources", typeof(Resources).Assembly);
                    resourceMan = temp;
                }
                return resourceMan;
            }
        }
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Globalization.CultureInfo Culture {
            get {
                return resourceCulture;
            }
            set {
                resourceCulture = value;
            }
        }
        internal static string AppVersion {
            get {
                return ResourceManager.GetString("AppVersion", resourceCulture);
            }
        }
        internal static string Corrupt_File {
            get {
                return ResourceManager.GetString("Corrupt_File", resourceCulture);
            }
        }
        internal static string Corrupt_File_Warning {
            get {
                return ResourceManager.GetString("Corrupt_File_Warning", resourceCulture);
            }
        }
        internal static string dateFormat {
            get {
                return ResourceManager.GetString("dateFormat", resourceCulture);
            }
        }
        internal static string EmptyField {
            get {
                return ResourceManager.GetString("EmptyField", resourceCulture);
            }
        }
        internal static System.Drawing.Bitmap FitHeight {
            get {
                object obj = ResourceManager.GetObject("FitHeight", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        internal static System.Drawing.Bitmap FitWidth {
            get {
                object obj = ResourceManager.GetObject("FitWidth", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        internal static System.Drawing.Bitmap ImageError {
            get {
                object obj = ResourceManager.GetObject("ImageError", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        internal static string Length_Modified {
            get {
                return ResourceManager.GetString("Length_Modified", resourceCulture);
            }
        }
        internal static System.Drawing.Bitmap MGlass {
            get {
                object obj = ResourceManager.GetObject("MGlass", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        internal static System.Drawing.Bitmap MGlassMinus {
            get {
                object obj = ResourceManager.GetObject("MGlassMinus", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        internal static System.Drawing.Bitmap MGlassPlus {
            get {
                object obj = ResourceManager.GetObject("MGlassPlus", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        internal static string Out_Of_Memory {
            get {
                return ResourceManager.GetString("Out_Of_Memory", resourceCulture);
            }
        }
        internal static string Progress {
            get {
                return ResourceManager.GetString("Progress", resourceCulture);
            }
        }
        internal static string Ref_Not_Set {
            get {
                return ResourceManager.GetString("Ref_Not_Set", resourceCulture);
            }
        }
        internal static string tblAverages {
            get {
                return ResourceManager.GetString("tblAverages", resourceCulture);
            }
        }
        internal static string tblAvgLoss {
            get {
                return ResourceManager.GetString("tblAvgLoss", resourceCulture);
            }
        }
        internal static string tblDate {
            get {
                return ResourceManager.GetString("tblDate", resourceCulture);
            }
        }
        internal static string tblFiberNum {
            get {
                return ResourceManager.GetString("tblFiberNum", resourceCulture);
            }
        }
        internal static string tblGIR {
            get {
                return ResourceManager.GetString("tblGIR", resourceCulture);
            }
        }
        internal static string tblLeadIn {
            get {
                return ResourceManager.GetString("tblLeadIn", resourceCulture);
            }
        }
        internal static string tblLength {
            get {
                return ResourceManager.GetString("tblLength", resourceCulture);
            }
        }
        internal static string tblLength2 {
            get {
                return ResourceManager.GetString("tblLength2", resourceCulture);
            }
        }
        internal static string tblLinkResults {
            get {
                return ResourceManager.GetString("tblLinkResults", resourceCulture);
            }
        }
        internal static string tblLocation {
            get {
                return ResourceManager.GetString("tblLocation", resourceCulture);
            }
        }
        internal static string tblLoss {
            get {
                return ResourceManager.GetString("tblLoss", resourceCulture);
            }
        }
        internal static string tblLossAZ {
            get {
                return ResourceManager.GetString("tblLossAZ", resourceCulture);
            }
        }
        internal static string tblLossAZr {
            get {
                return ResourceManager.GetString("tblLossAZr", resourceCulture);
            }
        }
        internal static string tblLossZA {
            get {
                return ResourceManager.GetString("tblLossZA", resourceCulture);
            }
        }
        internal static string tblLossZAr {
            get {
                return ResourceManager.GetString("tblLossZAr", resourceCulture);
            }
        }
        internal static string tblNum {
            get {
                return ResourceManager.GetString("tblNum", resourceCulture);
            }
        }
        internal static string tblORL {
            get {
                return ResourceManager.GetString("tblORL", resourceCulture);
            }
        }
        internal static string tblORLAZ {
            get {
                return ResourceManager.GetString("tblORLAZ", resourceCulture);
            }
        }
        internal static string tblORLAZr {
            get {
                return ResourceManager.GetString("tblORLAZr", resourceCulture);
            }
        }
        internal static string tblORLZA {
            get {
                return ResourceManager.GetString("tblORLZA", resourceCulture);
            }
        }
        internal static string tblORLZAr {
            get {
                return ResourceManager.GetString("tblORLZAr", resourceCulture);
            }
        }
        internal static string tblPulseWidth {
            get {
                return ResourceManager.GetString("tblPulseWidth", resourceCulture);
            }
        }
        internal static string tblRange {
            get {
                return ResourceManager.GetString("tblRange", resourceCulture);
            }
        }
        internal static string tblReflectance {
            get {
                return ResourceManager.GetString("tblReflectance", resourceCulture);
            }
        }
        internal static string tblTime {
            get {
                return ResourceManager.GetString("tblTime", resourceCulture);
            }
        }
        internal static string tblTraceSettings {
            get {
                return ResourceManager.GetString("tblTraceSettings", resourceCulture);
            }
        }
        internal static string tblType {
            get {
                return ResourceManager.GetString("tblType", resourceCulture);
            }
        }
        internal static string tblWavelength {
            get {
                return ResourceManager.GetString("tblWavelength", resourceCulture);
            }
        }
        internal static string txtDate_of_Test {
            get {
                return ResourceManager.GetString("txtDate_of_Test", resourceCulture);
            }
        }
        internal static string txtEnd1End2 {
            get {
                return ResourceManager.GetString("txtEnd1End2", resourceCulture);
            }
        }
        internal static string txtEnd2End1 {
            get {
                return ResourceManager.GetString("txtEnd2End1", resourceCulture);
            }
        }
        internal static string txtFail {
            get {
                return ResourceManager.GetString("txtFail", resourceCulture);
            }
        }
        internal static string txtFiber_Num {
            get {
                return ResourceManager.GetString("txtFiber_Num", resourceCulture);
            }
        }
        internal static string txtHeadroom {
            get {
                return ResourceManager.GetString("txtHeadroom", resourceCulture);
            }
        }
        internal static string txtHigh {
            get {
                return ResourceManager.GetString("txtHigh", resourceCulture);
            }
        }
        internal static string txtLength {
            get {
                return ResourceManager.GetString("txtLength", resourceCulture);
            }
        }
        internal static string txtLoss {
            get {
                return ResourceManager.GetString("txtLoss", resourceCulture);
            }
        }
        internal static string txtLow {
            get {
                return ResourceManager.GetString("txtLow", resourceCulture);
            }
        }
        internal static string txtMarginal {
            get {
                return ResourceManager.GetString("txtMarginal", resourceCulture);
            }
        }
        internal static string txtMR {
            get {
                return ResourceManager.GetString("txtMR", resourceCulture);
            }
        }
        internal static string txtNA {
            get {
                return ResourceManager.GetString("txtNA", resourceCulture);
            }
        }
        internal static string txtPage {
            get {
                return ResourceManager.GetString("txtPage", resourceCulture);
            }
        }
        internal static string txtPass {
            get {
                return ResourceManager.GetString("txtPass", resourceCulture);
            }
        }
        internal static string txtPF {
            get {
                return ResourceManager.GetString("txtPF", resourceCulture);
            }
        }
        internal static string txtRM {
            get {
                return ResourceManager.GetString("txtRM", resourceCulture);
            }
        }
        internal static string txtTime {
            get {
                return ResourceManager.GetString("txtTime", resourceCulture);
            }
        }
        internal static string UnknownReferences {
            get {
                return ResourceManager.GetString("UnknownReferences", resourceCulture);
            }
        }
        internal static string Version {
            get {
                return ResourceManager.GetString("Version", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized resource of type System.Drawing.Bitmap.
        /// </summary>
        internal static System.Drawing.Bitmap EIAverages {
            get {
                object obj = ResourceManager.GetObject("EIAverages", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        /// <summary>
        ///   Looks up a localized resource of type System.Drawing.Bitmap.
        /// </summary>
        internal static System.Drawing.Bitmap EICaution {
            get {
                object obj = ResourceManager.GetObject("EICaution", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        /// <summary>
        ///   Looks up a localized resource of type System.Drawing.Bitmap.
        /// </summary>
        internal static System.Drawing.Bitmap EICheck {
            get {
                object obj = ResourceManager.GetObject("EICheck", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        /// <summary>
        ///   Looks up a localized resource of type System.Drawing.Bitmap.
        /// </summary>
        internal static System.Drawing.Bitmap EIDefault {
            get {
                object obj = ResourceManager.GetObject("EIDefault", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        /// <summary>
        ///   Looks up a localized resource of type System.Drawing.Bitmap.
        /// </summary>
        internal static System.Drawing.Bitmap EIEnd {
            get {
                object obj = ResourceManager.GetObject("EIEnd", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        /// <summary>
        ///   Looks up a localized resource of type System.Drawing.Bitmap.
        /// </summary>
        internal static System.Drawing.Bitmap EIGainer {
            get {
                object obj = ResourceManager.GetObject("EIGainer", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        /// <summary>
        ///   Looks up a localized resource of type System.Drawing.Bitmap.
        /// </summary>
        internal static System.Drawing.Bitmap EIMultiple {
            get {
                object obj = ResourceManager.GetObject("EIMultiple", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        /// <summary>
        ///   Looks up a localized resource of type System.Drawing.Bitmap.
        /// </summary>
        internal static System.Drawing.Bitmap EINonRef {
            get {
                object obj = ResourceManager.GetObject("EINonRef", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        /// <summary>
        ///   Looks up a localized resource of type System.Drawing.Bitmap.
        /// </summary>
        internal static System.Drawing.Bitmap EIPulseWidth {
            get {
                object obj = ResourceManager.GetObject("EIPulseWidth", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        /// <summary>
        ///   Looks up a localized resource of type System.Drawing.Bitmap.
        /// </summary>
        internal static System.Drawing.Bitmap EIRange {
            get {
                object obj = ResourceManager.GetObject("EIRange", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        /// <summary>
        ///   Looks up a localized resource of type System.Drawing.Bitmap.
        /// </summary>
        internal static System.Drawing.Bitmap EISingleRef {
            get {
                object obj = ResourceManager.GetObject("EISingleRef", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        /// <summary>
        ///   Looks up a localized resource of type System.Drawing.Bitmap.
        /// </summary>
        internal static System.Drawing.Bitmap EISpan {
            get {
                object obj = ResourceManager.GetObject("EISpan", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        /// <summary>
        ///   Looks up a localized resource of type System.Drawing.Bitmap.
        /// </summary>
        internal static System.Drawing.Bitmap EIStart {
            get {
                object obj = ResourceManager.GetObject("EIStart", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        /// <summary>
        ///   Looks up a localized resource of type System.Drawing.Bitmap.
        /// </summary>
        internal static System.Drawing.Bitmap EIX {
            get {
                object obj = ResourceManager.GetObject("EIX", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
    }
}
