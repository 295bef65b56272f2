/*
 * Stores the last read byte offset of each file in SupportInfo.xml beside the service, in one list
 * for watched files and one for collector inputs. LoadConfig reads the file into an instance and
 * falls back to an empty one when the file is missing or unreadable, so a caller always gets a
 * table to query. ContainsFile finds an entry's index by path. SaveConfig writes the whole table
 * back to the path that LoadConfig worked out. Errors are gathered in a static buffer that
 * GetMessage hands out once and then clears.
 */
using System;
using System.IO;
using System.Xml;
using System.Xml.Serialization;
using System.Collections.Generic;

namespace FileMonitor
{
	[XmlRoot("SupportingInfo")]
    public class SupportInfoAboutFiles
    {
    	[XmlIgnore]
    	static string PathToConfig = String.Empty;
    	[XmlIgnore]
		static string ServiceMessage = string.Empty;
    	
    	[XmlElement("FileInfo")]
    	public List <FileInform> SettingsFiles;
    	[XmlElement("CollectorFileInfo")]
    	public List <FileInform> CollectorFiles;
    	
    	/// <summary>
    	/// Both lists start empty, so XML that lacks either element still gives usable lists.
    	/// </summary>
    	public SupportInfoAboutFiles()
    	{
    		SettingsFiles = new List < FileInform >();
    		CollectorFiles = new List < FileInform >();
    	}
        
        public static SupportInfoAboutFiles LoadConfig(  )
        {
            PathToConfig = AppDomain.CurrentDomain.BaseDirectory.Substring( 0, AppDomain.CurrentDomain.BaseDirectory.LastIndexOf('\\') + 1) + "SupportInfo.xml";
  
            if ( !File.Exists( PathToConfig ) ) 
            {
            	ServiceMessage += "SupportInfo.xml not found. Files offsets reset to zero.\n";
                FileMonitorService.WriteLog( "SupportInfo.xml not found. Files offsets reset to zero" );
                // An empty table makes every lookup miss, so Config.Initialize starts each file at
                // offset zero.
                return new SupportInfoAboutFiles();
            }
       
            try
            {
	            using (FileStream fileStream = new FileStream( PathToConfig, FileMode.Open, FileAccess.Read ))
    	        {
        	        XmlReader XMLReader = XmlReader.Create( fileStream );
            	    XmlSerializer ser = new XmlSerializer( typeof( SupportInfoAboutFiles ) );
            	    
                	SupportInfoAboutFiles vSupportInfo = (SupportInfoAboutFiles)ser.Deserialize( XMLReader );
                
                	return vSupportInfo;
            	}
            }
            catch ( Exception )
            {
				ServiceMessage += "SupportInfo.xml can not be serialized.\n";
                FileMonitorService.WriteLog( "SupportInfo.xml can not be serialized " );
                return new SupportInfoAboutFiles();
            }
        }
       
      	public void SaveConfig()
        {  
        	XmlSerializer serialize = new XmlSerializer( typeof( SupportInfoAboutFiles ) );
        	
            // The writer is opened outside the try, so a failure to open SupportInfo.xml reaches
            // the caller; only serialization errors are caught.
            using ( TextWriter writer = new StreamWriter( PathToConfig ) )
            {
                try {
                	serialize.Serialize( writer, this );
               	}
               	catch (Exception)
                {
					ServiceMessage += "SupportInfo.xml can not be serialized.\n";
                	FileMonitorService.WriteLog( "SupportInfo.xml can not be serialized " );
               	}
			}
        }    
        
        public string GetMessage()
        {
            // Returns the collected messages and clears them, so each one is handed out only once.
            string message = ServiceMessage;
            ServiceMessage = string.Empty;
            
            return message;
        }
        
        /// <summary>
        /// Scans the list in order, comparing paths as exact, case-sensitive strings; returns the
        /// first matching index, or -1 when nothing matches or the chosen list is null.
        /// </summary>
        public int ContainsFile(string PathToFile, bool IsCollector = false)
        {
			List <FileInform> ListToFind = null;
		
			if (IsCollector) 
			{
				ListToFind = CollectorFiles;
			}
			else
			{
				ListToFind = SettingsFiles;
			}
			
    		if (ListToFind != null)
    		{
    			for(int i = 0; i < ListToFind.Count; i++) 
    			{
    				if (ListToFind[i].FileName == PathToFile) 
    				{
						return i;
					}
				}
			}
			
			return -1;
        }
    }

    /// <summary>
    /// One saved entry: a path and the byte offset where reading resumes.
    /// </summary>
    public class FileInform 
    {
        [XmlAttribute("PathToFile")]
        public string   FileName = string.Empty;
        [XmlAttribute("OffsetFile")]
        public long     OffsetFile;
        
        /// <summary>
        /// Parameterless constructor, which XmlSerializer needs.
        /// </summary>
        public FileInform() { }
        
        public FileInform(string FileName, long Offset)
        {
			this.FileName = FileName;
			this.OffsetFile = Offset;
        }
    }
}
