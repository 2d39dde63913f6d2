using System;
using System.IO;
using System.Collections.Generic;
using SMART.Common.DTO;

namespace Wellato.Common
{
    /// <summary>
    /// User context for session
    /// </summary>
    public class UserContext
    {

        /// <summary>
        ///  User Id
        /// </summary>
        private int _id = 0;

        /// <summary>
        /// User First name
        /// </summary>
        private string _firstName = "";

        /// <summary>
        /// User last name
        /// </summary>
        private string _lastName = "";

        /// <summary>
        /// Address
        /// </summary>
        private string _address = "";
        /// <summary>
        /// Null until a caller assigns it; map keys are ints and values are connection strings.
        /// </summary>
        private Dictionary<int, string> _storeDBConnectionString =null;

        /// <summary>
        /// Getter and setter share the dictionary object itself, so edits through either one are
        /// seen by all holders of this context.
        /// </summary>
        public Dictionary<int, string> StoreDBConnectionString
        {
            get { return _storeDBConnectionString; }
            set { _storeDBConnectionString = value; }
        }

        /// <summary>
        /// telephone no
        /// </summary>
        private string _phoneNo = "";

        /// <summary>
        /// No initialiser, so it keeps the int default of 0 until set.
        /// </summary>
        private int _clientId;
        /// <summary>
        /// Login Id
        /// </summary>
        private string _loginId = "";

        /// <summary>
        /// Role Name
        /// </summary>
        private string _roleName = "";

        /// <summary>
        /// User Id
        /// </summary>
        private string _userId = null;

        /// <summary>
        /// user password
        /// </summary>
        private string _password = null;

        /// <summary>
        /// like maker, verifier etc
        /// </summary>
        private string _role = "";

        /// <summary>
        /// email address
        /// </summary>
        private string _emailId = "";

        /// <summary>
        /// List Of Lanvatix Client Id
        /// </summary>
        private List<string> lanvatixClientIdList = new List<string>();

        /// <summary>
        /// Gets or sets the application database connection.
        /// </summary>
        /// <value>
        /// The application database connection.
        /// </value>
        public string VeptasDatabase
        {
            get { return veptasDatabase; }
            set { veptasDatabase = value; }
        }

        /// <summary>
        /// Gets or sets the application database connection.
        /// </summary>
        /// <value>
        /// The application database connection.
        /// </value>
        public string CurrentDatabase
        {
            get { return currentDatabase; }
            set { currentDatabase = value; }
        }





        /// <summary>
        /// Leaves property null, so GetProperty throws NullReferenceException on a context built
        /// this way; DBConnectionString also stays null.
        /// </summary>
        public UserContext()
        {
        }
        private string DBConnectionString = null;
        /// <summary>
        /// User context
        /// </summary>
        /// <param name="ctxPath"></param>
        public UserContext(string ctxPath)
        {
            // ContextPath is joined to file names with no separator added, so it must end in a
            // path separator, e.g. "C:\\app\\" + "system.ini".
            contextPath = ctxPath;
            property = new WellatoPropertyReader(this.ContextPath + "system.ini");
            // The connection string is read once at construction; later changes to the ini file
            // are not picked up here.
            DBConnectionString = property.GetValue("db.connection.string");
        }


        private string contextPath = null;
        private WellatoPropertyReader property = null;

        /// <summary>
        /// Same as the one-argument form but reads the named ini file under ContextPath instead of
        /// system.ini.
        /// </summary>
        public UserContext(string ctxPath, string iniFile)
        {
            contextPath = ctxPath;
            property = new WellatoPropertyReader(this.ContextPath + iniFile);
            DBConnectionString = property.GetValue("db.connection.string");
        }
        /// <summary>
        /// Field initialisers run before any constructor body, so this reads the shared reader
        /// instance and not the ini file given to the constructor.
        /// </summary>
        string currentDatabase = WellatoPropertyReader.GetInstance().GetValue("database.main");

        /// <summary>
        /// Reads from the ini file given at construction; throws if the parameterless constructor
        /// was used.
        /// </summary>
        public string GetProperty(string key)
        {
            return property.GetValue(key);
        }

        string veptasDatabase = null;
        /// <summary>
        /// Read from the shared reader instance when the object is built; no member shown reads
        /// mainDB or archiveDB afterwards.
        /// </summary>
        private string mainDB = WellatoPropertyReader.GetInstance().GetValue("database.main");
        private string archiveDB = WellatoPropertyReader.GetInstance().GetValue("database.archive");

        string userName = null;
        public string UserName
        {
            get { return userName; }
            set { userName = value; }
        }

        public string ContextPath
        {
            get { return contextPath; }
            set { contextPath = value; }
        }

        /// <summary>
        /// Plain concatenation, e.g. ContextPath "C:\\app\\" gives "C:\\app\\log" with no trailing
        /// separator.
        /// </summary>
        public string GetLogFolder()
        {
            return contextPath + "log";
        }

        /// <summary>
        /// Built the same way as the log folder, e.g. "C:\\app\\work".
        /// </summary>
        public string GetWorkFolder()
        {
            return contextPath + "work";
        }

        /// <summary>
        /// Public access to the connection string read from the ini file; it is null when the
        /// parameterless constructor was used.
        /// </summary>
        public string DBConnectionString1
        {
            get { return DBConnectionString; }
            set { DBConnectionString = value; }
        }

        /// <summary>
        /// Appends one timestamped line per call to Web_Client_Error.log in the log folder, opening
        /// and closing the file on every call.
        /// </summary>
        public void logMessage(string message)
        {
            try
            {
                // The second argument true appends instead of overwriting; a missing log folder
                // makes the constructor throw, and the catch below discards that.
                using (StreamWriter sw = new StreamWriter(GetLogFolder() + "\\Web_Client_Error.log", true))
                {
                    // DateTime.Now is turned into text with the current culture, so the stamp
                    // format changes with machine settings.
                    sw.WriteLine(DateTime.Now + ":" + message);
                    sw.Close();
                }
            }
            catch (Exception)
            {

            }



        }



        /// <summary>
        /// Gets or sets the id.
        /// </summary>
        /// <value>
        /// The id.
        /// </value>
        public int Id
        {
            get { return _id; }
            set { _id = value; }
        }

        /// <summary>
        /// Gets or sets the user id.
        /// </summary>
        /// <value>
        /// The user id.
        /// </value>
        public string UserId
        {
            get { return _userId; }
            set { _userId = value; }
        }

        /// <summary>
        /// Gets or sets the client id.
        /// </summary>
        /// <value>
        /// The client id.
        /// </value>
        public int ClientId
        {
            get { return _clientId; }
            set { _clientId = value; }
        }
        /// <summary>
        /// Gets or sets the password.
        /// </summary>
        /// <value>
        /// The password.
        /// </value>
        public string Password
        {
            get { return _password; }
            set { _password = value; }
        }

        /// <summary>
        /// Gets or sets the role.
        /// </summary>
        /// <value>
        /// The role.
        /// </value>
        public string Role
        {
            get { return _role; }
            set { _role = value; }
        }

        /// <summary>
        /// Gets or sets the email id.
        /// </summary>
        /// <value>
        /// The email id.
        /// </value>
        public string EmailId
        {
            get { return _emailId; }
            set { _emailId = value; }
        }

        /// <summary>
        /// Gets or sets the first name.
        /// </summary>
        /// <value>
        /// The first name.
        /// </value>
        public string FirstName
        {
            get { return _firstName; }
            set { _firstName = value; }
        }

        /// <summary>
        /// Gets or sets the last name.
        /// </summary>
        /// <value>
        /// The last name.
        /// </value>
        public string LastName
        {
            get { return _lastName; }
            set { _lastName = value; }
        }

        public string Address
        {
            get { return _address; }
            set { _address = value; }
        }


        public string PhoneNo
        {
            get { return _phoneNo; }
            set { _phoneNo = value; }
        }

        public string LoginId
        {
            get { return _loginId; }
            set { _loginId = value; }
        }


        public string RoleName
        {
            get { return _roleName; }
            set { _roleName = value; }
        }

       

        /// <summary>
        /// Gets or sets the list of Lanvatix client ids.
        /// </summary>
        /// <value>
        /// The list of Lanvatix client ids.
        /// </value>
        public List<string> LanvatixClientIdList
        {
            // Starts as an empty list; the setter may put in null, and the getter then returns
            // null.
            get { return lanvatixClientIdList; }
            set { lanvatixClientIdList = value; }
        }

    }
}
