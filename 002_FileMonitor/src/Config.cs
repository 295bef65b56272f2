/*
 * Holds the monitor's settings, read from config.xml, and links them to the read positions saved
 * in SupportInfo.xml. LoadConfig builds an instance from the XML. Initialize then loads the saved
 * offsets, gives each watched file and each collector input its last position (zero when none is
 * stored), and starts them. SaveOffset copies the current positions back and writes the support
 * file. SendMessage mails the matches gathered for each search string, and SendAdminMail joins
 * service messages from this class, the support info, each file and each collector into one mail
 * to the administrator.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using System.IO;
using System.Xml.Serialization;
using System.Net.Mail;

namespace FileMonitor
{
	[XmlRoot("UserSettings")]
    public class Config
    {
        /// <summary>
        /// Static because LoadConfig, itself static, sets it before any instance exists.
        /// </summary>
        [XmlIgnore]
        static string PathToConfig = String.Empty;
		/// <summary>
		/// Collects load errors from the static LoadConfig; SendAdminMail adds it to the admin mail
		/// and clears it.
		/// </summary>
		[XmlIgnore]
		static string ServiceMessage = string.Empty;
		
		[XmlIgnore]
		private SupportInfoAboutFiles SupportInfo;
        
        [XmlElement("TimeIntervalBeetwenSendMessage")]
        public int TimeIntervalBeetwenSendMessage;
        [XmlElement("Files")]
        public ViewedFiles ListFile;
        [XmlElement("Collector")]
        public Collector[] Collector;
        [XmlElement("AdministratorMail")]
        public string AdministartorMail = String.Empty;
        
        internal Config()
        {
			ListFile = new ViewedFiles();
        }
        
        public static Config LoadConfig( )
        {
            // Keeps BaseDirectory up to and including its last backslash, so for "C:\svc\" the
            // path is "C:\svc\config.xml".
            PathToConfig = AppDomain.CurrentDomain.BaseDirectory.Substring( 0, AppDomain.CurrentDomain.BaseDirectory.LastIndexOf('\\') + 1) + "config.xml";

            if ( !File.Exists( PathToConfig ) ) 
            {
				ServiceMessage += "Config.xml not found.\n";
                FileMonitorService.WriteLog( "Config.xml not found" );
                // Null means no settings are available; the reason goes to the log and to
                // ServiceMessage for the next admin mail.
                return null;
            }
            else
            {
				try
				{
					using (FileStream fileStream = new FileStream( PathToConfig, FileMode.Open, FileAccess.Read ))
					{
						XmlReader XMLReader = XmlReader.Create(fileStream);
						XmlSerializer ser = new XmlSerializer( typeof( Config ) );
						
						Config vConfig = (Config)ser.Deserialize( XMLReader );
						return vConfig;
					}
				}
				catch(Exception)
				{
					ServiceMessage += "Config.xml can not be serialized.\n";
					FileMonitorService.WriteLog( "Config.xml can not be serialized " );
					return null;
				}
            }
        }
        
        public void SaveOffset() //Сохранение конечных позиций в САПе
        {
			int index = -1;
		
			for (int i = 0; i < ListFile.ViewedFile.Count; i++)
			{
				index = SupportInfo.ContainsFile(ListFile.ViewedFile[i].PathToFile); 
				
				if ( index != -1 )
				{
					SupportInfo.SettingsFiles[index].OffsetFile = ListFile.ViewedFile[i].OffsetFileAfterReading;
				}
				else
				{
					SupportInfo.SettingsFiles.Add(new FileInform(ListFile.ViewedFile[i].PathToFile, ListFile.ViewedFile[i].OffsetFileAfterReading));
				}
			}
			
			for (int i = 0; i < Collector.Length; i++)
            {
				for (int j = 0; j < Collector[i].InputFiles.Count; j++)
				{
					index = SupportInfo.ContainsFile(Collector[i].InputFiles[j].PathToFile, true); 
				
					if ( index != -1 )
					{
						SupportInfo.CollectorFiles[index].OffsetFile = Collector[i].InputFiles[j].OffsetFile;
					}
					else
					{
						SupportInfo.SettingsFiles.Add(new FileInform(Collector[i].InputFiles[j].PathToFile, Collector[i].InputFiles[j].OffsetFile));
					}
				}
			}
        
			// Writes the whole table to SupportInfo.xml, the file that Initialize read through
			// LoadConfig.
			SupportInfo.SaveConfig();
        }
        
        /// <summary>
        /// Must run before SendMessage and SaveOffset, since those use SupportInfo, which is set
        /// only here.
        /// </summary>
        public void Initialize( ) //Инициализация файлов
        {
			FileMonitorService.WriteLog ("Start initialize service");
      
            // Never null: a missing or unreadable SupportInfo.xml yields an empty table, so every
            // file then starts at offset zero.
            SupportInfo = SupportInfoAboutFiles.LoadConfig();
            
            int index = -1;
      
            // Each branch leaves ListFile.ViewedFile and Collector non-null, which SendMessage and
            // SaveOffset rely on when they loop over them without checks.
            if (ListFile != null)
            {
				if (ListFile.ViewedFile != null)
				{
					for(int i = 0; i < ListFile.ViewedFile.Count; i++) 
					{
						index = SupportInfo.ContainsFile(ListFile.ViewedFile[i].PathToFile);  //получаем индекс инфы о файле
						
						if (index != -1) 
						{
							ListFile.ViewedFile[i].OffsetFileAfterReading = SupportInfo.SettingsFiles[index].OffsetFile; //присваиваем ему текущий offset
						}
						else 
						{
							ListFile.ViewedFile[i].OffsetFileAfterReading = 0;
							SupportInfo.SettingsFiles.Add(new FileInform(ListFile.ViewedFile[i].PathToFile, 0)); // если реульта не найдено, создаем
						}
						
						// The offset has to be set first, because ViewedFile.Initialize scans an
						// existing file straight away from that position.
						ListFile.ViewedFile[i].Initialize();
					}
				}
				else
				{
					ListFile.ViewedFile = new List <ViewedFile>();
				}
			}
			else
			{
				ListFile = new ViewedFiles();
				ListFile.ViewedFile = new List <ViewedFile>();
			}
			
			if (Collector != null)
            {
				for (int i = 0; i < Collector.Length; i++)
				{
					for(int j = 0; j < Collector[i].InputFiles.Count; j++)
					{
						// Collector inputs are looked up in the separate CollectorFiles list, so
						// one path can hold one offset as a watched file and another as a
						// collector input.
						index = SupportInfo.ContainsFile(Collector[i].InputFiles[j].PathToFile, true);  //получаем индекс инфы о файле
						
						if (index != -1) 
						{
							Collector[i].InputFiles[j].OffsetFile = SupportInfo.CollectorFiles[index].OffsetFile; //присваиваем ему текущий offset
						}
						else 
						{
							Collector[i].InputFiles[j].OffsetFile = 0;
							SupportInfo.CollectorFiles.Add(new FileInform(Collector[i].InputFiles[j].PathToFile, 0)); // если реульта не найдено, создаем
						}
					}
					
					Collector[i].Initialize();
				}
			}
			else
			{
				// An empty array lets later loops over Collector run zero times.
				Collector = new Collector[0];
			}
      
            FileMonitorService.WriteLog ("End initialize service");
        }

        public void SendMessage( ) //Отправка сообщений
        {
            SearchString vSearchString = null;
            string message = string.Empty;
            
    		// Each search string is mailed on its own, with its own subject and recipients, under
    		// a header naming the file.
    		for (int i = 0; i < ListFile.ViewedFile.Count; i++)
			{
				message = "File: " + ListFile.ViewedFile[i].PathToFile + "\n";
				
				for (int j = 0; j < ListFile.ViewedFile[i].SearchStrings.Count; j++)
				{
					vSearchString = ListFile.ViewedFile[i].SearchStrings[j];
					if (!String.IsNullOrEmpty(vSearchString.FoundStrings)) 
					{
						string vFoundStrings = vSearchString.FoundStrings;
						try 
						{
							// SendMessage catches its own exceptions and returns false; the matches
							// that GetMessage cleared are then put back for the next send.
							if (SendMessage(vSearchString.Subject, vSearchString.EmailTo, message + vSearchString.GetMessage(), vSearchString.EmailBCC, vSearchString.EmailCC))
							{
								FileMonitorService.WriteLog(ListFile.ViewedFile[i].PathToFile + " message sent.");
							}
							else
							{
								// Old matches go ahead of any that reached FoundStrings after
								// GetMessage cleared it, which keeps the lower numbers first.
								vSearchString.FoundStrings = vFoundStrings + vSearchString.FoundStrings;
								FileMonitorService.WriteLog(ListFile.ViewedFile[i].PathToFile + " message not sent.");
							}
						}
						catch
						{
							FileMonitorService.WriteLog(ListFile.ViewedFile[i].PathToFile + " message not sent.");
						}
					}
				}
			}
        }
		
		public void SendAdminMail(string Subject = "", string Message = "")
		{
			// Without an administrator address nothing is sent, and none of the message buffers
			// are drained.
			if (String.IsNullOrEmpty(AdministartorMail))
			{
				return;
			}
		
			if (String.IsNullOrEmpty(Subject))
			{
				Subject = "Service message";
			}
			
			// Cleared whether or not the mail below goes out, so each load error appears in one
			// admin mail at most.
			if (!String.IsNullOrEmpty(ServiceMessage))
			{
				Message += ServiceMessage;
				ServiceMessage = string.Empty;
			}
			
			// SupportInfo and Collector are still null when the start is refused before Initialize.
			if (SupportInfo != null)
			{
				Message += SupportInfo.GetMessage();
			}
			
			if (!String.IsNullOrEmpty(Message))
			{
				Message += "\n";
			}
            
            for (int i = 0; i < ListFile.ViewedFile.Count; i++)
            {
                Message += ListFile.ViewedFile[i].GetServiceMessage();
            }
            
            for (int i = 0; Collector != null && i < Collector.Length; i++)
            {
                Message += Collector[i].GetServiceMessage();
            }
            
			if (!String.IsNullOrEmpty(Message))
			{
				SendMessage(Subject, AdministartorMail, Message);
			}
		}
		
        /// <summary>
        /// Returns false instead of throwing; the caller uses the result to decide whether to
        /// restore the matches.
        /// </summary>
        private bool SendMessage(string SubjectMail, string AddresseeMail, string Message, string BCCMail = "", string CCMail = "")
        {
			try
			{
				using (MailMessage vMailMessage = new MailMessage())
				using (SmtpClient client = new SmtpClient())
				{
					// MailAddress throws on an empty or malformed address, and the catch below
					// turns that into false.
					vMailMessage.To.Add(new MailAddress(AddresseeMail));
					
					// Bcc and CC take a raw string, which may list several comma-separated
					// addresses.
					if (!String.IsNullOrEmpty(BCCMail)) { vMailMessage.Bcc.Add(BCCMail);	}

					if (!String.IsNullOrEmpty(CCMail)) { vMailMessage.CC.Add(CCMail);	}
					
					vMailMessage.Subject = "[File Monitor Service] " + SubjectMail;
					vMailMessage.Body = Message;
					
					client.Send( vMailMessage );
				}
				return true;
			}
			catch(Exception ex)
			{
				FileMonitorService.WriteLog( "Error sending message " + ex.Message );
				return false;
			}
        }
    }
}
