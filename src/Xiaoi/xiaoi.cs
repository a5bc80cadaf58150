namespace QQRobotInterface.Xiaoi
{
    using System;
    using System.Configuration;
    using System.Net;
    using System.Text;

    public class xiaoi
    {
        /// <summary>
        /// Sends the message to the chat robot service at the address in the xiaoi setting and
        /// returns its reply text as it comes.
        /// </summary>
        public static string chatXiaoi(string Message)
        {
            WebClient client = new WebClient();
            client.Encoding = Encoding.UTF8;
            return client.DownloadString(ConfigurationManager.AppSettings["xiaoi"] + "?message=" + Uri.EscapeDataString(Message));
        }
    }
}
