/*
 * Watches one log file per ViewedFile and collects the lines that contain any of its search
 * strings. Config sets OffsetFileAfterReading before it calls Initialize. Initialize finds the
 * longest search value, picks the encoding, scans the file once if it exists, and starts a
 * FileSystemWatcher on the file's directory, filtered to the file's name. Each change event runs
 * FindStrings, which calls ReadBlock until it returns an empty string; each block starts a little
 * before the saved offset so that matches cut by the previous block boundary are still found.
 * FindString appends each matching line, numbered by a counter kept across calls, to the search
 * string's FoundStrings, and read problems go to a per-file ServiceMessage.
 */
using System;
using System.IO;
using System.Text;
using System.Xml.Serialization;
using System.Collections.Generic;
using System.Linq;

namespace FileMonitor
{
	[XmlRoot("Files")]
    public class ViewedFiles
    {	
    	[XmlElement("ViewedFile")]
        public List <ViewedFile> ViewedFile;
        
        public ViewedFiles()
        {
            ViewedFile = new  List <ViewedFile>();
        }
    }

    public class ViewedFile
    {
        [XmlAttribute("Path")] 
        public string       PathToFile;
        [XmlAttribute("Encoding")]
        public string       EncodingName;
       	[XmlElement("SearchString")]
       	public List <SearchString> SearchStrings;

       	[XmlIgnore]
        private const int       SizeReadBlock = 102400;
        
        [XmlIgnore]
        public long             OffsetFileAfterReading;
		
      	/// <summary>
      	/// Length of the longest search value; it sets how far ReadBlock steps back before each
      	/// read.
      	/// </summary>
      	private int             MaxStringLength;
      	/// <summary>
      	/// Running number for reported lines, shared by all search strings of this file and never
      	/// reset.
      	/// </summary>
      	private int             NumberFoundString; 
      	
        private FileSystemWatcher FileChangeTracker;
       
    	private Encoding        CurrentEncoding;
        private string          ServiceMessage = string.Empty;
      		
        public ViewedFile()
        {
           	SearchStrings = new  List <SearchString>(); 
        }
   
        /// <summary>
        /// Hands out the collected service text once under a "File:" header, then clears it;
        /// returns empty when nothing was collected.
        /// </summary>
        public string GetServiceMessage()
        {
            string message = string.Empty;
            if (!String.IsNullOrEmpty(ServiceMessage))
            {
                message = "File: " + PathToFile + "\n";
                message += ServiceMessage;
                
                ServiceMessage = string.Empty;
            }
            
            return message;
        }
        
        public void Initialize()
        {
        	ServiceMessage += "File Offset: " + OffsetFileAfterReading + "\n";
			
			for (int i = 0; i < SearchStrings.Count; i++)
			{
				if (SearchStrings[i].Value.Length > MaxStringLength)
					MaxStringLength = SearchStrings[i].Value.Length;
			}
			
			// Splits at the last backslash, so "C:\logs\app.log" gives the directory "C:\logs\"
			// and, through GetFileName, the filter "app.log".
			string fsw_path = PathToFile.Substring(0, PathToFile.LastIndexOf('\\') + 1 );
			string fsw_filter = GetFileName();
				
			if (!Directory.Exists( fsw_path ))
			{
				ServiceMessage += "File directory not found.\n";
				ServiceMessage += "File isn't initialized.\n";
				
				FileMonitorService.WriteLog( PathToFile + " directory file not found");
                FileMonitorService.WriteLog( PathToFile + " isn't initialized");
                
				// No watcher is created on this path, so nothing sets up scanning of this file.
				return;
			}

			try
			{
				// An unknown, empty or null name makes GetEncoding throw, and UTF-8 is used
				// instead.
				CurrentEncoding = Encoding.GetEncoding( EncodingName );
			}
			catch
			{
				ServiceMessage += "Encoding " + EncodingName + " can't be set.\n";
				ServiceMessage += "Encoding UTF-8 was set.\n";
				
				FileMonitorService.WriteLog( PathToFile + ": encoding can't be set"); 
				FileMonitorService.WriteLog( PathToFile + " set encoding = UTF-8");    
				     
				CurrentEncoding = Encoding.UTF8;
			}
			
			if ( !File.Exists( PathToFile ) )       
			{
				FileMonitorService.WriteLog( PathToFile + " not found");
				ServiceMessage += "File not found. File will be initialized after file is created.\n";
			}
			else
			{		
				// Scans the backlog from the saved offset before the watcher starts.
				fsw_Changed ( null, null );
			}
			
			// Only Changed events are handled; each one scans everything added since the saved
			// offset.
			FileChangeTracker = new  FileSystemWatcher( fsw_path, fsw_filter);
		    FileChangeTracker.Changed += new FileSystemEventHandler( fsw_Changed );
			FileChangeTracker.EnableRaisingEvents = true;		
			
			FileMonitorService.WriteLog( PathToFile + " is initialized");
			ServiceMessage += "File has been initialized.\n\n";
        }
        
	  	private void fsw_Changed( object Source, FileSystemEventArgs e )
		{
			FindStrings();
		}
		
		private string ReadBlock()
		{
			int numberByteRead = 0;
			char[] data = new char[SizeReadBlock];
			string resultStr = string.Empty;
			FileStream fileStream = null;
			
			try
			{
				// FileShare.ReadWrite lets the program that writes the log keep it open while it
				// is read here.
				fileStream = File.Open( PathToFile, FileMode.Open, FileAccess.Read, FileShare.ReadWrite );
				
				// Nothing new; returning empty ends the loop in FindStrings.
				if (OffsetFileAfterReading == fileStream.Length) { fileStream.Close(); return string.Empty; }
				
				// A file shorter than the saved offset, for example after it was truncated or
				// replaced, is read again from the start.
				if (OffsetFileAfterReading > fileStream.Length) { OffsetFileAfterReading = 0; }
				
	            // Steps back MaxStringLength - 1 bytes so that text cut at the last boundary is
	            // read again: with a longest value of 10 and an offset of 5000, reading starts at
	            // 4991.
	            OffsetFileAfterReading -= MaxStringLength - 1;
	            if (OffsetFileAfterReading < 0) { OffsetFileAfterReading = 0; }
				
				fileStream.Seek(OffsetFileAfterReading, SeekOrigin.Begin);
				long startPosition = OffsetFileAfterReading;
				StreamReader streamReader = new StreamReader(fileStream, CurrentEncoding);
				
				// Returns the number of characters placed in data, at most SizeReadBlock.
				numberByteRead = streamReader.ReadBlock(data, 0, SizeReadBlock);
				
				// Position belongs to the underlying stream, which StreamReader has buffered
				// ahead, so it can be past the last character returned; it is kept only when
				// everything up to the end of the file was returned.
				OffsetFileAfterReading = streamReader.BaseStream.Position;
				
				if (numberByteRead != 0)
				{
					resultStr = new String(data.Take(numberByteRead).ToArray());
					
                	// Unless the end of the file was reached, the trailing partial line is dropped
                	// and the position is set to the byte after the text kept, so that line is read
                	// again next time. A block without a line end is kept whole.
                	if (!streamReader.EndOfStream)
                	{
						int lastIndexOfEndLine = resultStr.LastIndexOf('\n');
						
                        if (lastIndexOfEndLine != -1) { resultStr = resultStr.Substring(0, lastIndexOfEndLine); }
                        // Example in a single-byte encoding: start 1000, block "abc\ndef" not at
                        // the end, so "abc" is kept and the offset becomes 1003, the byte of the
                        // newline.
                        OffsetFileAfterReading = startPosition + streamReader.CurrentEncoding.GetByteCount(resultStr);
                    }
				}
                                
				streamReader.Close();
				fileStream.Close();
				
				return resultStr;
			}
			catch (Exception)
			{
				// Any error returns empty, which ends the loop in FindStrings; the next change
				// event tries again.
				if (fileStream != null) { fileStream.Close(); }
				FileMonitorService.WriteLog ("Error reading file: " + PathToFile);
				ServiceMessage += "Error reading file.\n";
			}

			return string.Empty;
		}
		
	    private void FindStrings () 
		{
            try
            {
				string inputString = string.Empty;
				int indxStartPosition = 0;
				
				// Keeps reading until ReadBlock reports nothing new, so one event can work through
				// a backlog larger than one block.
				while ((inputString = ReadBlock()) != string.Empty)
				{
					for (int i = 0; i < SearchStrings.Count; i++)
					{
						// Skips the part of the overlap that cannot hold a new match. With a
						// longest value of 10 and "ERROR" (5), ReadBlock stepped back 9 and
						// skipping 5 leaves 4 characters, too few to hold a whole earlier match,
						// so no match is reported twice while one that straddles the boundary is
						// still found.
						indxStartPosition = MaxStringLength - SearchStrings[i].Value.Length;
						
						// Keeps Substring in range when the block is shorter than the skip.
						if (indxStartPosition < inputString.Length)
						{
							SearchStrings[i].FoundStrings += FindString(inputString.Substring(indxStartPosition, inputString.Length - indxStartPosition), SearchStrings[i].Value);
						}
					}
				}
            }
			catch
			{
				ServiceMessage += "Error find string\n";
				 FileMonitorService.WriteLog ("Error: FindStrings");
			}
		}

		private string FindString (string inputStr, string SearchingString)
        {
			int indexOfSearchingString = 0;
            int indexStartString = 0;
            int indexEndString = 0;

            string possibleMessage = string.Empty;
            
			try {	
				// IndexOf(string) without a comparison argument compares using the current
				// culture.
				while ((indexOfSearchingString = inputStr.IndexOf( SearchingString )) != -1)
				{
					indexStartString = 0;
					indexEndString =  inputStr.Length;
					
           	        // Scans back to the newline before the match; without one, the line starts at
           	        // 0.
           	        for (int i = indexOfSearchingString - 1; i >= 0; i--)
            	    {
						if (inputStr[i] == '\n')
						{
							indexStartString = i + 1;
							break;
						}
					}
					
   	     	        // Scans forward to the next newline; without one, the line runs to the end of
   	     	        // the text.
   	     	        for (int i = indexOfSearchingString + 1; i < inputStr.Length; i++)
            	    {
						if (inputStr[i] == '\n')
						{	
							// End stops one character short of the newline, so the Substring below
							// leaves out the character just before it, such as the carriage return
							// of a CRLF line ending.
							indexEndString = i - 1;
							break;
						}
					}
					
	                NumberFoundString++;
					possibleMessage += NumberFoundString + ". " + inputStr.Substring(indexStartString, indexEndString - indexStartString) + "\n"; 
					// Searching resumes at the end of this line, so a line with several hits is
					// reported once; when no newline followed, the rest is empty and the loop
					// ends.
					inputStr = inputStr.Substring( indexEndString );
				}
			}
			catch
			{
				// A failure drops the lines found so far in this call and returns nothing for this
				// block.
				ServiceMessage += "Error find string \"" + SearchingString + "\" in the file.\n";
				FileMonitorService.WriteLog ("Error: FindString"); 
				return string.Empty;
			}

            return possibleMessage;
        }
        
        private string GetFileName()
        {
			 // Returns the text after the last backslash, or the whole path when there is none,
			 // since LastIndexOf then returns -1.
			 return PathToFile.Substring(PathToFile.LastIndexOf('\\') + 1, PathToFile.Length - PathToFile.LastIndexOf('\\') - 1);
        }
    }
}
