/*
 * Loads capability settings for one device model from an XML file found at conf\Devices.xml beside
 * the executing assembly, and exposes them through read-only properties. The constructor does all
 * the work. It finds the root model-list element, scans its model children for one whose name
 * attribute matches the requested model, and copies each recognised child element's text into the
 * matching field. Any exception is caught and logged, so the object is always built, and fields
 * that were not read keep their defaults.
 */
using System;
using System.IO;
using System.Reflection;
using System.Xml;

using log4net;

namespace FMU.Data.SupportModels
{
    /// <summary>
    /// One instance holds the settings of the single model name passed to the constructor, and the
    /// values never change after construction.
    /// </summary>
    public class SupportModels
    {
        #region Enums
        /// <summary>
        /// Filled from the support_type element by exact, case-sensitive text: "HP" and "SE" map to
        /// their members, and any other text maps to Other.
        /// </summary>
        public enum SupportType
        {
            HP, SE, Other
        };
        #endregion

        #region Constants
        /// <summary>
        /// These are the XML element names the parser matches. Despite the Attribute suffix, only
        /// the model name is read as a real attribute, and every other value comes from a child
        /// element of the model element.
        /// </summary>
        private const string ModelListElement = "model-list";
        private const string ModelElement = "model";
        private const string FieldNameAttribute = "name";
        private const string SupportTypeAttribute = "support_type";
        private const string WorkFlowMaxAttribute = "workflow_max";
        private const string HighCompPDFAttribute = "high_comp_PDF";
        private const string AutoColorAttribute = "auto_color";
        private const string Workflow_item_maxAttribute = "workflow_item_max";
        private const string Workflow_itemlist_maxAttribute = "workflow_itemlist_max";
        private const string Workflow_itemlist_maxStringAttribute = "workflow_itemlist_maxString";
        private const string Workflow_pass_stringAttribute = "workflow_pass_string";
        private const string DeepSleepAttribute = "deep_sleep";
        private const string PasswordPolicyAttribute = "password_policy";
        private const string HomeMenuAttribute = "home_menu";
        #endregion


        #region Variables
        /// <summary>
        /// Each flag stays false unless its element is present with the text "true" in any letter
        /// case.
        /// </summary>
        private bool hiPDF;
        private bool autoColor;
        private bool deepSleep;
        private bool passwordPolicy;
        private bool homeMenu;

        private FileInfo dllInfo = null;
        private FileInfo docFileInfo = null;
        private string sFileName = System.AppDomain.CurrentDomain.BaseDirectory + "Data\\DeviceInfoData.xml";
        /// <summary>
        /// This path is relative to the assembly's directory, not to the working directory or the
        /// application base directory.
        /// </summary>
        private string HANDLER_FILENAME = @"conf\Devices.xml";
        /// <summary>
        /// This is the location of the assembly containing this class, so the settings file is
        /// looked up next to that DLL even if the host executable is elsewhere.
        /// </summary>
        private string dllLocation = Assembly.GetExecutingAssembly().Location;
        /// <summary>
        /// This public field duplicates Support_Type. It stays Other when the model or its
        /// support_type element is not found.
        /// </summary>
        public SupportType supportType = SupportType.Other;
        /// <summary>
        /// A value of -1 means the limit was not found in the file, and callers cannot otherwise
        /// tell a missing limit from a configured one.
        /// </summary>
        private int workflow_max = -1;
        private int workflow_item_max = -1;
        private int workflow_itemlist_max = -1;
        private int workflow_itemlist_maxString = -1;
        private int workflow_pass_string = -1;
        #endregion

        #region Properties
        /// <summary>
        /// All properties return the values captured by the constructor and have no setters.
        /// </summary>
        public int Workflow_Max
        {
            get { return workflow_max; }
        }
        public int Workflow_item_max
        {
            get { return workflow_item_max; }
        }
        public SupportType Support_Type
        {
            get { return supportType; }
        }
        public int Workflow_itemlist_max
        {
            get { return workflow_itemlist_max; }
        }
        public bool HiPDF
        {
            get { return hiPDF; }
        }
        public bool AutoColor
        {
            get { return autoColor; }
        }
        public int Workflow_itemlist_maxString
        {
            get { return workflow_itemlist_maxString; }
        }
        public int Workflow_pass_string
        {
            get { return workflow_pass_string; }
        }
        public bool Support_DeepSleep
        {
            get { return deepSleep; }
        }
        public bool Password_Policy
        {
            get { return passwordPolicy; }
        }
        public bool Home_Menu
        {
            get { return homeMenu; }
        }
        #endregion

        #region Constructor
        /// <summary>
        /// This logger is static and shared by every instance, under the logger name "FMU.log".
        /// </summary>
        internal static ILog logger = log4net.LogManager.GetLogger("FMU.log");
        
        /// <summary>
        /// The constructor never throws. A missing file, malformed XML or a bad value is logged,
        /// and the object is left with whatever fields were set before the failure plus defaults
        /// for the rest.
        /// </summary>
        public SupportModels(string sModelName)
        {
            try
            {
                dllInfo = new FileInfo(dllLocation);
                // The path is built from the assembly's folder. For example, a DLL in a folder
                // named App resolves to App\conf\Devices.xml.
                docFileInfo = new FileInfo(dllInfo.Directory.FullName + "\\" + HANDLER_FILENAME);
                if (!docFileInfo.Exists)
                {
                    logger.Error("MainList: LoadSupportedModels : Device support file not found.");
                    // This exception is thrown inside the try block, so the catch below logs it
                    // and the constructor returns normally with every setting at its default.
                    throw (new FileNotFoundException("Device support file not found." + docFileInfo.FullName));
                }

                XmlDocument xmlDoc = new XmlDocument();
                // Clearing the resolver stops the loader from fetching external DTDs or entities
                // that the file might reference.
                xmlDoc.XmlResolver = null;
                xmlDoc.Load(docFileInfo.FullName);

                if (xmlDoc != null)
                {
                    // The XPath here is relative to the document node, so it matches only a root
                    // element named model-list. With any other root, nothing is read and no error
                    // is logged.
                    XmlNode modelListNode = xmlDoc.SelectSingleNode(ModelListElement);


                    if (modelListNode != null)
                    {
                        // Every child is scanned with no early exit. If two model elements share
                        // the same name, both are applied in file order and the later one's values
                        // win field by field.
                        foreach (XmlNode modelNode in modelListNode.ChildNodes)
                        {
                            // Comments, whitespace and other non-element nodes are skipped.
                            if (modelNode.NodeType == XmlNodeType.Element)
                            {
                                XmlAttribute attr = modelNode.Attributes[FieldNameAttribute];

                                if (attr != null)
                                {
                                    // The comparison is ordinal and case-sensitive, so "ABC" does
                                    // not match "abc".
                                    if (attr.Value == sModelName)
                                    {
                                        // process this node
                                        XmlNodeList attributes = modelNode.ChildNodes;
                                        if (attributes != null)
                                        {
                                            foreach (XmlNode node in attributes)
                                            {
                                                if (node.NodeType == XmlNodeType.Element)
                                                {
                                                    // The switch dispatches on the element name, and
                                                    // unrecognised elements are ignored. Each case reads
                                                    // node.FirstChild, so an empty element such as
                                                    // <workflow_max/> makes FirstChild null. The
                                                    // resulting exception is caught at the end, and the
                                                    // elements after it are not processed.
                                                    switch (node.LocalName)
                                                    {
                                                        case SupportTypeAttribute:
                                                            #region support type

                                                            // There is no trimming, so text with surrounding
                                                            // whitespace, such as " HP ", falls to Other.
                                                            switch (node.FirstChild.Value)
                                                            {
                                                                case "HP":
                                                                    supportType = SupportType.HP;
                                                                    break;
                                                                case "SE":
                                                                    supportType = SupportType.SE;
                                                                    break;
                                                                default:
                                                                    supportType = SupportType.Other;
                                                                    break;
                                                            }
                                                            #endregion
                                                            break;

                                                        case WorkFlowMaxAttribute:
                                                            // Convert.ToInt32 parses the element text, so
                                                            // <workflow_max>25</workflow_max> stores 25.
                                                            // Non-numeric text throws a FormatException, and a
                                                            // value above Int32.MaxValue throws an
                                                            // OverflowException, which stops parsing.
                                                            workflow_max = Convert.ToInt32(node.FirstChild.Value);
                                                            break;

                                                        case Workflow_item_maxAttribute:
                                                            workflow_item_max = Convert.ToInt32(node.FirstChild.Value);
                                                            break;

                                                        case Workflow_itemlist_maxAttribute:
                                                            workflow_itemlist_max = Convert.ToInt32(node.FirstChild.Value);
                                                            break;

                                                        case HighCompPDFAttribute:
                                                            #region high comp pdf
                                                            // The text is lower-cased with the current culture,
                                                            // so "TRUE" and "True" both match. Other text, such
                                                            // as "yes" or "1", matches no case and leaves hiPDF
                                                            // unchanged.
                                                            switch (node.FirstChild.Value.ToLower())
                                                            {
                                                                case "true":
                                                                    hiPDF = true;
                                                                    break;
                                                                case "false":
                                                                    hiPDF = false;
                                                                    break;
                                                            }
                                                            #endregion
                                                            break;

                                                        case AutoColorAttribute:
                                                            #region auto Color
                                                            // The same rule applies as for high_comp_PDF: only
                                                            // "true" or "false" in any letter case change the
                                                            // flag.
                                                            switch (node.FirstChild.Value.ToLower())
                                                            {
                                                                case "true":
                                                                    autoColor = true;
                                                                    break;

                                                                case "false":
                                                                    autoColor = false;
                                                                    break;
                                                            }
                                                            #endregion
                                                            break;

                                                        case Workflow_itemlist_maxStringAttribute:
                                                            // The parse rules match workflow_max: the text must
                                                            // be a plain integer, or the whole load stops at
                                                            // this element.
                                                            workflow_itemlist_maxString = Convert.ToInt32(node.FirstChild.Value);
                                                            break;

                                                        case Workflow_pass_stringAttribute:
                                                            // This is parsed the same way. Because fields are
                                                            // assigned as they are read, a parse failure here
                                                            // keeps any values stored from earlier elements.
                                                            workflow_pass_string = Convert.ToInt32(node.FirstChild.Value);
                                                            break;

                                                        case DeepSleepAttribute:
                                                            #region deep sleep

                                                            // Unrecognised text leaves deepSleep at its previous
                                                            // value, which is false unless an earlier matching
                                                            // element set it.
                                                            switch (node.FirstChild.Value.ToLower())
                                                            {
                                                                case "true":
                                                                    this.deepSleep = true;
                                                                    break;

                                                                case "false":
                                                                    this.deepSleep = false;
                                                                    break;
                                                            }
                                                            #endregion
                                                            break;

                                                        case PasswordPolicyAttribute:
                                                            #region Password Policy

                                                            // The flag keeps its earlier value when the text is
                                                            // neither "true" nor "false".
                                                            switch (node.FirstChild.Value.ToLower())
                                                            {
                                                                case "true":
                                                                    this.passwordPolicy = true;
                                                                    break;

                                                                case "false":
                                                                    this.passwordPolicy = false;
                                                                    break;
                                                            }
                                                            #endregion
                                                            break;

                                                        case HomeMenuAttribute:
                                                            #region home menu 

                                                            // This follows the same case-insensitive true/false
                                                            // rule as the other boolean elements.
                                                            switch (node.FirstChild.Value.ToLower())
                                                            {
                                                                case "true":
                                                                    this.homeMenu = true;
                                                                    break;

                                                                case "false":
                                                                    this.homeMenu = false;
                                                                    break;
                                                            }
                                                            #endregion
                                                            break;
                                                    }


                                                }
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Every failure ends here, including the missing-file exception and any XML or
                // parse error. The exception is logged rather than rethrown, so callers see only
                // the default or partly filled values.
                logger.Error("SupportModels: SupportModels", ex);
            }
        }

        #endregion

    }
}
