/*
 * Holds one search value with the mail fields used to report it, plus FoundStrings, where
 * ViewedFile gathers the matching lines until Config.SendMessage mails them.
 */
using System;
using System.Xml.Serialization;

namespace FileMonitor
{
    public class SearchString
    {
        [XmlAttribute("Value")]
        public string Value;
        [XmlElement("EmailTo")]
        public string EmailTo;
        [XmlElement("EmailBcc")]
        public string EmailBCC;
        [XmlElement("EmailCC")]
        public string EmailCC;
        [XmlElement("Subject")]
        public string Subject;

        [XmlIgnore]
        public string FoundStrings = string.Empty;
        
        /// <summary>
        /// Returns the header and the gathered lines, then clears them so the next send starts
        /// fresh; returns an empty string when nothing was found.
        /// </summary>
        public string GetMessage()
        {
			string message = string.Empty;
            if (!String.IsNullOrEmpty(FoundStrings))
            {
                message = "Search String: " + Value + "\n";
                message += FoundStrings;
                FoundStrings = string.Empty;
            }
            return message;
        }
    }
}
