/*
 * Groups three text settings as fields with settable properties. Each starts as an empty string,
 * so an unset value reads as "" rather than null.
 */
namespace SMART.Common.DTO
{
    /// <summary>
    /// Mail header and footer settings (EMAIL_SETTINGS).
    /// </summary>
    public class EmailDTO : BaseDTO
    {
        private string _url = "";

        private string _phoneNo = "";

        private string _emailAddress = "";

        public string Url
        {
            get { return _url; }
            set { _url = value; }
        }

        public string PhoneNo
        {
            get { return _phoneNo; }
            set { _phoneNo = value; }
        }

        public string EmailAddress
        {
            get { return _emailAddress; }
            set { _emailAddress = value; }
        }
    }
}
