/*
 * Data shapes for the JSON that SapAPI deserializes. ResponseBase carries the errCode and message
 * that CspIsTokenUnInvalid tests, and LogonResponse adds the login data whose token and ids
 * UserLogin copies into the SapUser.
 */
namespace Browser.PrinterControl.Utils
{
    public class ResponseBase
    {
        public string errCode
        {
            get;
            set;
        }

        public string message
        {
            get;
            set;
        }

        public string operateCode
        {
            get;
            set;
        }

        public bool success
        {
            get;
            set;
        }
    }

    public class LogonResponse : ResponseBase
    {
        public Data data
        {
            get;
            set;
        }

        /// <summary>
        /// Property names follow the JSON keys of the login data.
        /// </summary>
        public class Data
        {
            public string token
            {
                get;
                set;
            }

            public string mtNo
            {
                get;
                set;
            }

            public string curuserId
            {
                get;
                set;
            }

            public string tmpUserId
            {
                get;
                set;
            }
        }
    }
}
