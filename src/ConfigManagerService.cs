/*
 * Defines the command, card and status enums of a line-based text protocol, the Request and
 * Response classes that read and build its messages, and dictionaries filled from XML language
 * files. A request line is a '&'-separated list of name=value items ending in a newline.
 * Request(string) URL-decodes each value and maps known names onto private fields, collecting the
 * rest into Parameters, while Request.Message writes a request back as text. Response renders
 * either its own result, id and task fields or a caller-supplied outer message after a version
 * prefix. LangItems loads lang_enu.xml and then overlays a language-specific file onto the same
 * ids, and Languages lists available languages by position.
 */
using System;
using System.IO;
using System.Collections.Generic;
using System.Web;
using System.Xml;


namespace PRIDALIN.TeleData
{
    /// <summary>
    /// Request(string) resolves commands with Enum.Parse on the text after "command=", so a message
    /// may give a member name or its number: "command=task_status" and "command=1" both yield
    /// task_status. Name matching is case-sensitive.
    /// </summary>
    public enum e_commands
    {
        unknown = 0,
        task_status = 1,
        task_remove = 2,
        task_status_all = 3,
        task_remove_all = 4,
        multicommand = 10,
        upload_firmware = 11,
        upload_settings = 12,
        download = 13,
        download_firmware = 14,
        download_settings = 15,
        convert_ini2xml = 16,
        copy = 17,
        get_devices = 18,
        set_net = 19,
        set_net_no_mac = 20,
        export2xls = 21,
        import_from_xls = 22,
        compare = 23,
        run_process_scl = 24,
        export_icd = 25,
        extract_zip = 26,
        compress2zip = 27,
        get_ied_name = 28,
        run_process = 29,
        event_client = 51,
        copy_sbs = 52,
        set_services = 61,
        set_transport = 62,
        window_restore = 80,
        test = 99
    }

    public enum e_manager_status
    {
        unknown,        
        stopped,
        starting,
        started,
		stopping
    }

    /// <summary>
    /// Request(string) accepts a bonding either as a byte number cast to this enum or as a member
    /// name lower-cased before parsing, so "PRP" and "2" both give prp; a value that fits neither
    /// leaves the field unchanged.
    /// </summary>
    public enum e_adress_bonding : byte
    {
        none = 0,
        active = 1,
        prp = 2
    }
    /// <summary>
    /// Card values have hyphens removed before Enum.Parse, so "TK-400" in a message becomes TK400.
    /// </summary>
    public enum e_cards
    {
        unknown,
        TK400,
        TK509,
        TK517,
        TK860,
        TK885,
        TK8xx,
        PQIDA,
        TK8851
    }
    /// <summary>
    /// The parser appends "_type" to the card_subtype value, so a message carries "internal" or
    /// "external" and these names need the suffix to match.
    /// </summary>
    public enum e_card_types
    {
        unknown_type,
        internal_type,
        external_type
    }
    /// <summary>
    /// The export_mode value "datapoints" is rewritten to "data_points" before parsing; every other
    /// name must match a member exactly.
    /// </summary>
    public enum e_export_modes
    {
        all,
        commands,
        data_points,
        get_devices
    }
    public enum e_comm_lines
    {
        serial,
        ethernet
    }

    /// <summary>
    /// Holds one command and its arguments, built either from typed values for sending or from a
    /// received line. Only command, card, protocol, key and the raw Parameters appear in the text
    /// produced by Message; the address, user, service and other fields are filled only by parsing.
    /// </summary>
    public class Request
    {
        /// <summary>
        /// Static, so every Request writes the same value into its "ver=" item and a change affects
        /// all later messages.
        /// </summary>
        public static e_versions Version = e_versions.ver_001;

        e_commands command;
        /// <summary>
        /// These defaults stand when a parsed message has no item for the field; for example a
        /// request without comm_line reports ethernet.
        /// </summary>
        e_cards card = e_cards.unknown;
        e_protocols protocol = e_protocols.unknown;
        e_comm_lines comm_line = e_comm_lines.ethernet;
        e_transmission_types transmission = e_transmission_types.unknown;
        e_card_types card_type = e_card_types.unknown_type;

        /// <summary>
        /// Zero means no key: IsValidKey is false and Message leaves out the "id=" item.
        /// </summary>
        uint key = 0;
        string address = "";
        string event_message = "";        
        string file_name = "";
        string user = "";
        string password = "";
        string user_alt = "";
        string password_alt = "";
        e_export_modes export_mode = e_export_modes.all;
        bool force = false;
        string export_parameter = "";
        string host_name = "";
        string address_mac = "";
        string address_mac_0 = "";
        string address_mac_1 = "";
        string address_ip_0 = "";
        string address_ip_1 = "";
        string address_mask_0 = "";
        string address_mask_1 = "";
        string address_gate = "";
        string address_gate_0 = "";
        string address_gate_1 = "";
        e_adress_bonding address_bonding = e_adress_bonding.none;
        int param_int = 0;
        /// <summary>
        /// Collects every write_reg item in arrival order, so a message may repeat that name;
        /// "write_reg=a&amp;write_reg=b" gives {"a", "b"}.
        /// </summary>
        List<string> write_reg = new List<string>();

        string multicommand = "";

        string process_file_name = "";        

        string net_dev = "";

        bool service_www = false;
        bool service_ssh = false;
        bool unlock_uboot = false;
        bool unlock_console = false;
        bool transport_http = false;
        e_transport_protocols transport_protocol = e_transport_protocols.https;

        // other parameters
        string[] parameters = null;

        /// <summary>
        /// Leaves parameters null, so Message writes no extra items.
        /// </summary>
        public Request(e_commands command)
        {
            this.command = command;
        }

        /// <summary>
        /// Chains with an unknown card, which Message then omits.
        /// </summary>
        public Request(e_commands command, string[] parameters)
            : this(command, e_cards.unknown, parameters)
        {
        }

        /// <summary>
        /// The fields are assigned before the null check, and a null array throws
        /// ArgumentException. Commands other than task_status and task_remove keep the array as
        /// given.
        /// </summary>
        public Request(e_commands command, e_cards card, string[] parameters)
        {
            this.command = command;
            this.card = card;
            this.parameters = parameters;

            if (parameters == null) { throw new ArgumentException("Argument missing.", "parameters"); }

            switch (command)
            {
                case e_commands.task_status:
                case e_commands.task_remove:
                    // The first entry must be an unsigned number: {"42", "x=1"} gives Key 42 and
                    // Parameters {"x=1"}; a non-numeric first entry throws ArgumentException and
                    // an empty array throws IndexOutOfRangeException.
                    if (!uint.TryParse(parameters[0], out key)) throw new ArgumentException("Wrong argument.", "Key");
                    // The key is dropped and any parameters that follow are shifted down by one.
                    this.parameters = new string[parameters.Length - 1];
                    for(int i = 1; i < parameters.Length; i++)
                    {
                        this.parameters[i - 1] = parameters[i];
                    }
                    break;
                default:
                    this.parameters = parameters;
                    break;
            }

        }

        /// <summary>
        /// Parses one received line. A malformed number, boolean or enum name for most known items
        /// throws out of the constructor, while a bad address_bonding value is ignored.
        /// </summary>
        public Request(string message)
        {
            string p_multicommand = "multicommand";

            // Newlines are removed before anything else, so the trailing "\n" written by Message
            // never reaches the last value.
            message = message.Replace("\n", "");
            // The word is matched anywhere in the line, even inside a value; when found, the line
            // is treated as a multicommand and no other item is parsed.
            if (message.Contains(p_multicommand))
            {
                this.command = e_commands.multicommand;
                // Everything after the word and one following separator character is kept
                // verbatim: "command=multicommand&a=1&b=2" gives MultiCommand "a=1&b=2".
                multicommand = message.Substring(message.IndexOf(p_multicommand) + p_multicommand.Length + 1);
            }
            else
            {
                // Splitting happens before URL-decoding, so a value can carry '&' or '=' only in
                // encoded form such as %26 or %3D.
                string[] items = message.Split('&');
                List<string> items_other = new List<string>();

                for (int i = 0; i < items.Length; i++)
                {
                    // Items without exactly one '=' come back null and are skipped without error.
                    MessageParameter parameter = this.ParseMessageItem(items[i]);

                    if (parameter != null)
                    {
                        switch (parameter.name)
                        {
                            // The version item is read but not compared, so any version is
                            // accepted.
                            case "ver": break;
                            case "command": this.command = (e_commands)Enum.Parse(typeof(e_commands), parameter.value); break;
                            case "card": this.card = (e_cards)Enum.Parse(typeof(e_cards), parameter.value.Replace("-", "")); break;
                            case "protocol": this.protocol = (e_protocols)Enum.Parse(typeof(e_protocols), parameter.value); break;
                            // uint.Parse throws for a negative or non-numeric id; "id=0" is
                            // accepted but leaves IsValidKey false.
                            case "id": this.key = uint.Parse(parameter.value); break;
                            case "comm_line": this.comm_line = (e_comm_lines)Enum.Parse(typeof(e_comm_lines), parameter.value); break;
                            case "address": this.address = parameter.value; break;
                            case "event_message": this.event_message = parameter.value; break;
                            case "file_name": this.file_name = parameter.value; break;
                            case "user": this.user = parameter.value; break;
                            case "password": this.password = parameter.value; break;
                            case "user_alt": this.user_alt = parameter.value; break;
                            case "password_alt": this.password_alt = parameter.value; break;
                            // An unknown subtype makes Enum.Parse throw ArgumentException.
                            case "card_subtype": this.card_type = (e_card_types)Enum.Parse(typeof(e_card_types), parameter.value + "_type"); break;
                            case "transmission_type": this.transmission = (e_transmission_types)Enum.Parse(typeof(e_transmission_types), parameter.value); break;
                            case "export_mode": if (parameter.value == "datapoints") parameter.value = "data_points"; this.export_mode = (e_export_modes)Enum.Parse(typeof(e_export_modes), parameter.value); break;
                            case "export_parameter": this.export_parameter = parameter.value; break;
                            // bool.Parse takes "true" or "false" in any letter case; "1" throws
                            // FormatException.
                            case "force": this.force = bool.Parse(parameter.value); break;
                            case "address_mac": this.address_mac = parameter.value; break;
                            case "address_mac_0": this.address_mac_0 = parameter.value; break;
                            case "address_mac_1": this.address_mac_1 = parameter.value; break;
                            case "address_ip_0": this.address_ip_0 = parameter.value; break;
                            case "address_ip_1": this.address_ip_1 = parameter.value; break;
                            case "address_mask_0": this.address_mask_0 = parameter.value; break;
                            case "address_mask_1": this.address_mask_1 = parameter.value; break;
                            case "address_gate": this.address_gate = parameter.value; break;
                            // This item also sets address_gate, and items are applied in order, so
                            // whichever of address_gate and address_gate_0 comes last decides
                            // AddressGate.
                            case "address_gate_0": this.address_gate_0 = parameter.value; this.address_gate = parameter.value; break;
                            case "address_gate_1": this.address_gate_1 = parameter.value; break;
                            case "address_bonding": 
                                byte bonding = 0;
                                if (byte.TryParse(parameter.value, out bonding))
                                {
                                    this.address_bonding = (e_adress_bonding)bonding;
                                }
                                else
                                {
                                    try { this.address_bonding = (e_adress_bonding)Enum.Parse(typeof(e_adress_bonding), parameter.value.ToLower()); } 
                                    catch { }
                                }
                                break;
                            case "host_name": this.host_name = parameter.value; break;
                            case "process_file_name": this.process_file_name = parameter.value; break;
                            // int.Parse throws for an empty or non-numeric value.
                            case "param_int": this.param_int = int.Parse(parameter.value); break;
                            case "write_reg": this.write_reg.Add(parameter.value); break;
                            case "netdev": this.net_dev = parameter.value; break;
                            case "transport_protocol": this.transport_protocol = (e_transport_protocols)Enum.Parse(typeof(e_transport_protocols), parameter.value); break;
                            // Any value other than exactly "0" turns the flag on, including
                            // "false" or an empty value.
                            case "service_ssh": this.service_ssh = parameter.value == "0" ? false : true; break;
                            case "service_www": this.service_www = parameter.value == "0" ? false : true; break;
                            case "unlock_uboot": this.unlock_uboot = parameter.value == "0" ? false : true; break;
                            case "unlock_console": this.unlock_console = parameter.value == "0" ? false : true; break;
                            case "transport_http": this.transport_http = parameter.value == "0" ? false : true; break;
                            // Only the value of an unknown item is kept and its name is dropped,
                            // so "x=1" is stored as "1".
                            default: items_other.Add(parameter.value); break;
                        }
                    }
                }
                // Parameters stays null when every item had a known name.
                if (items_other.Count > 0) this.parameters = items_other.ToArray();
            }
        }

        /// <summary>
        /// Splits on every '=' and builds a parameter only for exactly two parts, decoding the
        /// value with HttpUtility.UrlDecode, which also turns '+' into a space. "a=" gives an empty
        /// value, while "flag" or "a=b=c" give null.
        /// </summary>
        private MessageParameter ParseMessageItem(string item)
        {
            MessageParameter parameter = null;
            string[] tParam = item.Split('=');
            if (tParam.Length == 2) parameter = new MessageParameter(tParam[0], HttpUtility.UrlDecode(tParam[1]));
            return parameter;

        }

        public e_commands Command
        {
            get { return this.command; }
        }
        public e_cards Card
        {
            get { return this.card; }
        }
        public e_card_types CardType
        {
            get { return this.card_type; }
        }
        public e_protocols Protocol
        {
            get { return this.protocol; }
        }
        public e_comm_lines CommLine
        {
            get { return this.comm_line; }
        }
        public e_transmission_types TransmissionType
        {
            get { return this.transmission; }
        }
        public e_export_modes ExportMode
        {
            get { return this.export_mode; }
        }
        public string ExportParameter
        {
            get { return this.export_parameter; }
        }
        public uint Key
        {
            get { return this.key; }
        }
        /// <summary>
        /// True for any nonzero key; zero is the default used when no key was parsed or given.
        /// </summary>
        public bool IsValidKey
        {
            get { return this.key != 0; }
        }
        public string Address
        {
            get { return this.address; }
        }
        public string FileName
        {
            get { return this.file_name; }
        }
        public string User
        {
            get { return this.user; }
        }
        public string Password
        {
            get { return this.password; }
        }
        public string UserAlt
        {
            get { return this.user_alt; }
        }
        public string PasswordAlt
        {
            get { return this.password_alt; }
        }
        public bool Force
        {
            get { return this.force; }
        }
        public string[] Parameters
        {
            get { return this.parameters; }
        }
        public string AddressMAC
        {
            get { return this.address_mac; }
        }
        public string AddressMAC_0
        {
            get { return this.address_mac_0; }
        }
        public string AddressMAC_1
        {
            get { return this.address_mac_1; }
        }
        public string AddressIP_0
        {
            get { return this.address_ip_0; }
        }
        public string AddressIP_1
        {
            get { return this.address_ip_1; }
        }
        public string AddressMask_0
        {
            get { return this.address_mask_0; }
        }
        public string AddressMask_1
        {
            get { return this.address_mask_1; }
        }
        public string AddressGate
        {
            get { return this.address_gate; }
        }
        public string AddressGate_0
        {
            get { return this.address_gate_0; }
        }
        public string AddressGate_1
        {
            get { return this.address_gate_1; }
        }
        public e_adress_bonding AddressBonding
        {
            get { return this.address_bonding; }
        }
        public int ParamInt
        {
            get { return this.param_int; }
        }
        public string HostName
        {
            get { return this.host_name; }
        }
        public string EventMessage
        {
            get { return this.event_message; }
        }

        public string MultiCommand { get { return this.multicommand; } }

        public string ProcessFileName
        {
            get { return this.process_file_name; }
        }

        /// <summary>
        /// Returns a new array on each call, so changes to it don't reach the request's list.
        /// </summary>
        public string[] WriteReg
        {
            get { return this.write_reg.ToArray(); }
        }

        public string NetDev
        {
            get { return this.net_dev; }
        }

        public e_transport_protocols TransferProtocol
        {
            get { return this.transport_protocol; }
        }

        public bool ServiceWWW
        {
            get { return this.service_www; }
        }

        public bool ServiceSSH
        {
            get { return this.service_ssh; }
        }

        public bool UnlockUBoot
        {
            get { return this.unlock_uboot; }
        }

        public bool UnlockConsole
        {
            get { return this.unlock_console; }
        }

        public bool TransportHTTP
        {
            get { return this.transport_http; }
        }

        /// <summary>
        /// Builds the outgoing line. Card, protocol and id items appear only when set, and each
        /// Parameters entry is appended raw after '&amp;' without URL-encoding. For command
        /// task_status, key 7 and Parameters {"x=1"} the line is "ver=" plus Version, then
        /// "&amp;command=task_status&amp;id=7&amp;x=1" and a newline.
        /// </summary>
        public string Message
        { 
	        get
	        {
                string message = "ver=" + Request.Version.ToString() + "&";
                message += "command=" + command.ToString();
                message += card == e_cards.unknown ? "" : "&card=" + card.ToString();
                message += protocol == e_protocols.unknown ? "" : "&protocol=" + protocol.ToString();
                message += this.IsValidKey ? "&id=" + key : "";

                if (this.parameters != null && this.parameters.Length > 0)
                {
                    for (int i = 0; i < this.parameters.Length; i++)
                    {
                        message += "&" + this.parameters[i];
                    }
                }
                message += "\n";
		        return message;
	        }
        }

        /// <summary>
        /// Short form for logs, such as "command=task_remove, id=7", or only the command when the
        /// key is zero.
        /// </summary>
        public override string ToString()
        {
            return "command=" + command.ToString() + (key == 0 ? "" : ", id=" + key);
        }
    }

    /// <summary>
    /// Reply to a request, serialized by Message. The field defaults describe a failed result with
    /// no id, so each constructor changes only what it needs: the parameterless and string forms
    /// stay failed with a description, the uint form is a success carrying the key, and the command
    /// form replaces the body with an outer message.
    /// </summary>
    public class Response
    {
        public static e_versions Version = e_versions.ver_001;

        /// <summary>
        /// uint.MaxValue marks "no id" here, so, unlike in Request, id 0 is a valid key.
        /// </summary>
        uint key = uint.MaxValue;
        e_results result = e_results.failed;
        string description = "";
        e_task_status task_status = e_task_status.unknown;
        byte progress = 0;
        string process_status = "unknown";
        string process_description = "";
        string outer_message = null;

        public Response()
        {
            description = "Unknown description, possible DEBUG.";
        }

        public Response(string description)
        {
            this.description = description;
        }
      
        public Response(uint key)
        {
            this.key = key;
            this.result = e_results.success;
        }

        /// <summary>
        /// Accepted only for task_status and task_status_all; any other command throws
        /// ArgumentException. The result stays failed but is not written, because Message sends the
        /// outer message in its place.
        /// </summary>
        public Response(e_commands command, string message)
        {
            if (command != e_commands.task_status_all && command != e_commands.task_status) throw new ArgumentException("Unexpected command.", "command");
            this.outer_message = message;
        }

        /// <summary>
        /// True for any non-null outer message, even an empty one; the OuterMessage setter can
        /// switch this on or off after construction.
        /// </summary>
        public bool IsOuterMessage
        {
            get { return outer_message != null; }
        }

        public bool isValidKey
        {
            get { return key != uint.MaxValue; }
        }

        public uint Key
        {
            get { return key; }
        }

        public string Description
        {
            get { return description; }       
        }

        public string TaskStatus
        {
            get { return this.task_status.ToString(); }
        }

        public string ProcessStatus
        {
            get { return this.process_status; }
        }

        public string ProcessDescription
        {
            get { return this.process_description; }
            set { this.process_description = value; }
        }

        public string OuterMessage
        {
            get { return this.outer_message; }
            set { this.outer_message = value; }
        }

        public byte Progress
        {
            get { return this.progress; }
        }

        /// <summary>
        /// After the version prefix, an outer message is copied verbatim in place of the result,
        /// description, id and task items. Otherwise the description is written only for a failed
        /// result and the id only when set, and the four task items follow only when task_status is
        /// not unknown. Values are not URL-encoded.
        /// </summary>
        public string Message
        { 
	        get
	        {
                string message = "ver=" + Response.Version.ToString() + "&";
                if (this.IsOuterMessage)
                {
                    message += this.outer_message;
                }
                else
                {
                    message += "result=" + result.ToString();
                    message += (result == e_results.failed ? "&description=" + description : "");
                    message += this.isValidKey ? "&id=" + key : "";
                    if (this.task_status != e_task_status.unknown)
                    {
                        message += "&task_status=" + TaskStatus;
                        message += "&process_status=" + ProcessStatus;
                        message += "&process_description=" + this.process_description;
                        message += "&progress=" + Progress.ToString();
                    }
                    
                }
                message += "\n";
		        return message;
	        }
        }

        /// <summary>
        /// Log form with ", " separators and no version or task fields.
        /// </summary>
        public override string ToString()
        {
            return "result=" + result.ToString() + (result == e_results.failed ? ", description=" + description : "") +
                (isValidKey ? ", id=" + key : "");
        }
    }

    /// <summary>
    /// One text entry keyed by a numeric id; Value is writable so LangItems can replace the text in
    /// place when a language file overrides it.
    /// </summary>
    public class LangItem
    {
        private uint id;
        private string _value;

        public LangItem(uint id, string value)
        {
            this.id = id;
            this._value = value;
        }

        public override string ToString()
        {
            // Id 12 with text "Ready" gives "12=Ready".
            return this.id.ToString() + "=" + this._value.ToString();
        }

        public uint ID
        {
            get { return this.id; }
        }

        public string Value
        {
            get { return this._value; }
            set { this._value = value; }
        }
    }

    /// <summary>
    /// Pairs a language id string with its display text; ToString returns only the text.
    /// </summary>
    public class LanguagesItem
    {
        private string id;
        private string value;

        public LanguagesItem(string id, string value)
        {
            this.id = id;
            this.value = value;
        }

        public override string ToString()
        {
            return this.value.ToString();
        }

        public string ID
        { get { return this.id; } }

        public string Value
        { get { return this.value; } }
    }

    /// <summary>
    /// Dictionary from text id to LangItem, filled entirely by the constructor. Any failure, such
    /// as a missing file or attribute, a duplicate id or an overlay id with no base entry, is
    /// rethrown as ApplicationException with the cause as inner exception.
    /// </summary>
    public class LangItems : Dictionary<uint, LangItem>
    {
        private XmlDocument xml;
        private XmlNode xmlRoot;
        private string rootElement = "ConfigManager";

        /// <summary>
        /// Stays "enu" unless the requested language file exists.
        /// </summary>
        public string langid = "enu";

        public LangItems(string lang_id)
        {
            XmlTextReader reader = null;
            try
            {
                xml = new XmlDocument();
                // lang_enu.xml in a lang folder under the current directory is always loaded
                // first, whatever lang_id is, and supplies the full set of ids.
                string path = System.Environment.CurrentDirectory + "/lang/lang_enu.xml";
                reader = new XmlTextReader(path);
                // Clearing XmlResolver stops the reader from fetching external resources such as
                // DTDs.
                reader.XmlResolver = null;
                xml.Load(reader);

                // find root
                foreach (XmlNode node in xml.ChildNodes)
                {
                    // The root is matched case-insensitively; if none matches, xmlRoot stays null
                    // and the following SelectNodes throws.
                    if (node.Name.ToUpper() == rootElement.ToUpper()) { this.xmlRoot = node; break; }
                }

                // read file
                XmlNodeList items = xmlRoot.SelectNodes("//item");
                // The "//item" path searches the whole document, so item elements at any depth are
                // read. Each needs a numeric id and a text attribute, and a repeated id makes Add
                // throw.
                uint id = 0;
                string message = "";
                for (int i = 0; i < items.Count; i++)
                {
                    id = uint.Parse(items[i].Attributes["id"].Value);
                    message = items[i].Attributes["text"].Value;
                    this.Add(id, new LangItem(id, message));
                }

                // read language specific file, the new version
                xml = new XmlDocument();
                path = System.Environment.CurrentDirectory + "/lang/lang_" + lang_id + ".xml";

                // A missing language file is not an error: the table keeps the lang_enu.xml texts.
                if (File.Exists(path))
                {
                    langid = lang_id;
                    // The first reader is closed before it is replaced; the finally block closes
                    // whichever reader is current.
                    reader.Close();
                    reader = new XmlTextReader(path);
                    reader.XmlResolver = null;
                    xml.Load(reader);

                    // find root
                    foreach (XmlNode node in xml.ChildNodes)
                    {
                        if (node.Name.ToUpper() == rootElement.ToUpper()) { this.xmlRoot = node; break; }
                    }

                    // read file
                    items = xmlRoot.SelectNodes("//item");
                    id = 0;
                    message = "";
                    for (int i = 0; i < items.Count; i++)
                    {
                        id = uint.Parse(items[i].Attributes["id"].Value);
                        message = items[i].Attributes["text"].Value;
                        // Every overlay id must already exist from lang_enu.xml, otherwise the
                        // indexer throws KeyNotFoundException; ids absent from the overlay keep
                        // their base text.
                        this[id].Value = message;
                    }
                }
            }
            catch (Exception ex)
            {
                xml = null;
                throw new ApplicationException("Parse language file error", ex);
            }
            finally
            {
                if (reader != null) reader.Close();
            }
        }
    }

    /// <summary>
    /// Reads data/lang/languages.xml under the parent of the current directory, a different base
    /// folder from LangItems, which reads lang under the current directory itself.
    /// </summary>
    public class Languages : Dictionary<uint, LanguagesItem>
    {
        private XmlDocument xml;
        private XmlNode xmlRoot;
        private string rootElement = "ConfigManager";

        public Languages()
        {
            XmlTextReader reader = null;
            try
            {
                xml = new XmlDocument();
                reader = new XmlTextReader(Directory.GetParent(System.Environment.CurrentDirectory) + "/data/lang/languages.xml");
                reader.XmlResolver = null;
                xml.Load(reader);
                // find root
                foreach (XmlNode node in xml.ChildNodes)
                {
                    if (node.Name.ToUpper() == rootElement.ToUpper()) { this.xmlRoot = node; break; }
                }

                // read file
                XmlNodeList items = xmlRoot.SelectNodes("//item");
                for (int i = 0; i < items.Count; i++)
                {
                    // Keys are positions in document order, not the id attribute: the third item
                    // gets key 2, and its id string is kept in the LanguagesItem.
                    this.Add((uint)i, new LanguagesItem(items[i].Attributes["id"].Value, items[i].Attributes["text"].Value));
                }

            }
            catch (Exception ex)
            {
                xml = null;
                throw new ApplicationException("Parse language file error", ex);
            }
            finally
            {
                if (reader != null) reader.Close();
            }
        }      
    }
}
