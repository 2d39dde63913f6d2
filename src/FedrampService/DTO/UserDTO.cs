/*
 * Holds one user's record as a flat set of get/set properties, with group, window, role and client
 * values carried alongside it. Every property reads and writes its own backing field with no
 * checks or conversions, so nothing keeps related values in step. The string and DateTime forms of
 * the create and update times, the Groups list, the Grouparr array and GroupId, and the counts
 * beside the lists are each set separately. Strings start empty, numbers at zero and both lists
 * empty, so a new instance can be read without null checks except for Grouparr.
 */
using System;
using SMART.Common.DTO;
 
using System.Collections;
using System.Data.SqlClient ;

namespace FedrampService.DTO
{
    /// <summary>
    /// Derives from BaseDTO; the user members marked virtual can be overridden by a subclass, while
    /// the group, window, count and display-string members cannot.
    /// </summary>
    public class UserDTO: BaseDTO 
    {
        /// <summary>
        /// Unlike the two lists, this array has no initializer, so Grouparr returns null until a
        /// caller assigns it.
        /// </summary>
        private int[] _grouparr;

        /// <summary>
        /// User ID
        /// </summary>
        private int _id = 0;

        /// <summary>
        /// Separate from CreateDatetimeStamp: setting one never changes the other, so a caller that
        /// fills both must keep them consistent itself.
        /// </summary>
        public string CreateDateTimeString
        {
            get { return _createDateTimeString; }
            set { _createDateTimeString = value; }
        }

        /// <summary>
        /// Same as above for LastUpdateDatetimeStamp; the two values are independent fields.
        /// </summary>
        public string LastUpdateDateTimeString
        {
            get { return _lastUpdateDateTimeString; }
            set { _lastUpdateDateTimeString = value; }
        }


        public string Status
        {
            get { return _status; }
            set { _status = value; }
        }

        public string AccountType
        {
            get { return _accountType; }
            set { _accountType = value; }
        }

        private string objectName = "";
        public string ObjectName
        {
            get { return objectName; }
            set { objectName = value; }
        }
        public string Lastupdateuser
        {
            get { return _lastupdateuser; }
            set { _lastupdateuser = value; }
        }
        public string Createuser
        {
            get { return _createuser; }
            set { _createuser = value; }
        }

        public string WindowName
        {
            get { return _windowName; }
            set { _windowName = value; }
        }

       /// <summary>
       /// A stored number, not computed from Groups.Count, so it can differ from the list's size
       /// unless the caller updates both.
       /// </summary>
       public int AssignGroupCount
        {
            get { return _AssignGroupCount; }
            set { _AssignGroupCount = value; }
        }

        public int RowNo
        {
            get { return _rowNo; }
            set { _rowNo = value; }
        }

        public string AssignFlag
        {
            get { return _assignFlag; }
            set { _assignFlag = value; }
        }

        /// <summary>
        /// Likewise a stored number that is not derived from Windows.Count.
        /// </summary>
        public int AssignWindowCount
        {
            get { return _assignWindowCount; }
            set { _assignWindowCount = value; }
        }

        /// <summary>
        /// The getter returns the list itself, so adding to the returned list changes this DTO; the
        /// setter accepts null, after which reading Windows gives null.
        /// </summary>
        public ArrayList Windows
        {
            get { return _windows; }
            set { _windows = value; }
        }
       /// <summary>
       /// Same live-reference and null behaviour as Windows; ArrayList items are untyped objects,
       /// so readers must cast them.
       /// </summary>
       public ArrayList Groups
        {
            get { return _groups; }
            set { _groups = value; }
        }

        /// <summary>
        /// User First name
        /// </summary>
        private string _firstName = "";

        /// <summary>
        /// User Last name
        /// </summary>
        private string _lastName = "";

        /// <summary>
        /// EmailId
        /// </summary>
        private string _emailId = "";

        /// <summary>
        /// Address
        /// </summary>
        private string _address = "";

        /// <summary>
        /// Phone no
        /// </summary>
        private string _phoneNo = "";

        /// <summary>
        /// Create timestamp
        /// </summary>
        private DateTime _createDatetimeStamp = new DateTime(1753, 1, 1, 12, 0, 0);

        /// <summary>
        /// Lat update timestamp
        /// </summary>
        private DateTime _lastUpdateDatetimeStamp = new DateTime(1753, 1, 1, 12, 0, 0);

        /// <summary>
        /// Login in
        /// </summary>
        private string _loginId = "";

        /// <summary>
        /// user password
        /// </summary>
        private string _password = "";

        /// <summary>
        /// like administrator, maker, verifier etc.
        /// </summary>
        private string _roleName = "";

        /// <summary>
        /// Foreign key -  Client table
        /// </summary>
        private int _clientId = 0;

        /// <summary>
        /// not a database field - used in the join to display the client name
        /// </summary>
        private string _clientName = "";

        private string _seeAll = "";

        private int _roleId = 0;

        private string _PasswordFlag = "";

        private int _groupId = 0;

        private int _userId = 0;

        private string _status = "";

        private string _groupname = "";

        private string _groupDescription = "";

        /// <summary>
        /// Created per instance, so two DTOs share a list only if one is assigned to the other
        /// through Groups.
        /// </summary>
        private ArrayList _groups = new ArrayList();

        private ArrayList _windows =new ArrayList();

        private int _rowNo = 0;

        private int _AssignGroupCount = 0;

        private string _createuser = "";

        private string _lastupdateuser = "";

        private string _lastUpdateDateTimeString = "";

        private string _createDateTimeString = "";

        private string _accountType = "";

        private string _windowName = "";

        private int _assignWindowCount = 0;

        /// <summary>
        /// A string, not a bool: it starts as "false" and accepts any text, so readers compare it
        /// as text.
        /// </summary>
        private string _assignFlag = "false";

        public int[] Grouparr
        {
            get { return _grouparr; }
            set { _grouparr = value; }
        }

         public string GroupDescription
        {
            get { return _groupDescription; }
            set { _groupDescription = value; }
        }

         /// <summary>
        /// Group name
        /// </summary>
        public string Groupname
        {
            get { return _groupname; }
            set { _groupname = value; }
        }

        /// <summary>
        /// Group Id
        /// </summary>
        public int GroupId
        {
            // A single group id, independent of both the Groups list and the Grouparr array.
            get { return _groupId; }
            set { _groupId = value; }
        }

        /// <summary>
        /// User Id
        /// </summary>
        public int UserId
        {
            get { return _userId; }
            set { _userId = value; }
        }

        /// <summary>
        /// User ID
        /// </summary>
        public virtual int Id
        {
            // Id and UserId are two separate fields; neither setter touches the other, so callers
            // must know which one they fill.
            get { return _id; }
            set { _id = value; }
        }

        public virtual string FirstName
        {
            get { return _firstName; }
            set { _firstName = value; }
        }

        public virtual string LastName
        {
            get { return _lastName; }
            set { _lastName = value; }
        }

        public virtual string EmailId
        {
            get { return _emailId; }
            set { _emailId = value; }
        }

        public virtual string Address
        {
            get { return _address; }
            set { _address = value; }
        }

        public virtual string PhoneNo
        {
            get { return _phoneNo; }
            set { _phoneNo = value; }
        }

        public virtual string LoginId
        {
            get { return _loginId; }
            set { _loginId = value; }
        }

        public virtual string Password
        {
            get { return _password; }
            set { _password = value; }
        }

        /// <summary>
        /// Defaults to a fixed early date instead of DateTime.MinValue; that default lies inside
        /// the range SQL Server's datetime type accepts, which DateTime.MinValue does not.
        /// </summary>
        public virtual DateTime CreateDatetimeStamp
        {
            get { return _createDatetimeStamp; }
            set { _createDatetimeStamp = value; }
        }

        public virtual DateTime LastUpdateDatetimeStamp
        {
            get { return _lastUpdateDatetimeStamp; }
            set { _lastUpdateDatetimeStamp = value; }
        }


        public virtual string RoleName
        {
            get { return _roleName; }
            set { _roleName = value; }
        }

        /// <summary>
        /// Not a part of User entity but gets populated in Get
        /// </summary>
        public virtual int ClientId
        {
            get { return _clientId; }
            set { _clientId = value; }
        }

        public virtual string ClientName
        {
            get { return _clientName; }
            set { _clientName = value; }
        }

        public virtual string SeeAll
        {
            get { return _seeAll; }
            set { _seeAll = value; }
        }

        public virtual int RoleId
        {
            // RoleId and RoleName are independent; setting one does not look up or change the
            // other.
            get { return _roleId; }
            set { _roleId = value; }

        }

        public virtual string PasswordFlag
        {
            get { return _PasswordFlag; }
            set { _PasswordFlag = value; }

        }

    }
}
