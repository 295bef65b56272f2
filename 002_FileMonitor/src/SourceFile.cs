/*
 * Follows one text file and copies text appended to it into a shared output file. Initialize
 * splits the path into a directory and a name, picks the encoding and sets a FileSystemWatcher
 * whose Changed events call MonitorFile_Changed. If the file exists, Initialize also calls that
 * handler once. The handler repeats ReadBlock, which reads from OffsetFile and advances it, then
 * appends all the text read to the output. Problems collect in ServiceMessage, which
 * GetServiceMessage returns and clears.
 */
using System;
using System.Linq;
using System.Text;
using System.Xml.Serialization;
using System.IO;

namespace FileMonitor
{
	public class SourceFile
	{
		[XmlAttribute(AttributeName = "Path")]
		public string PathToFile;

		[XmlAttribute(AttributeName = "Encoding")]
		public string EncodingName;

		/// <summary>
		/// Byte position in the source where the next read starts; it is not written to XML.
		/// ReadBlock sets it.
		/// </summary>
		[XmlIgnore]
		public long OffsetFile;

		[XmlIgnore]
		public Encoding CurrentEncoding;

		FileSystemWatcher MonitorFile;

		string ServiceMessage = string.Empty;

		string OutputFile = string.Empty;

		const int SizeReadBlock = 102400;

		string SaveMessage = string.Empty;

		/// <summary>
		/// Static, so one lock covers every SourceFile and their appends to the output never
		/// interleave.
		/// </summary>
		static object LockWrite = new object();

		public SourceFile()
		{ }

		public void Initialize(string OutputFile)
		{
			this.OutputFile = OutputFile;
			// For example, C:\logs\app.log gives the directory C:\logs\ (with its trailing
			// backslash) and the name app.log. A path with no backslash gives an empty directory,
			// which fails the Exists check below.
			string Path = this.PathToFile.Substring(0, this.PathToFile.LastIndexOf('\\') + 1);
			string filename = this.GetFileName();
			try
			{
				if (!Directory.Exists(Path))
				{
					ServiceMessage += "File directory not found" + this.PathToFile + ".\n";
					ServiceMessage += "File " + this.PathToFile + " wasn't initialized.\n";
					FileMonitorService.WriteLog(this.PathToFile + " directory file not found");
					FileMonitorService.WriteLog(this.PathToFile + " isn't initialized");
				}
				else
				{
					try
					{
						// An unknown or missing encoding name throws here, and UTF-8 is used
						// instead.
						this.CurrentEncoding = Encoding.GetEncoding(this.EncodingName);
					}
					catch
					{
						ServiceMessage += "Encoding " + this.EncodingName + " can't be set.\n";
						ServiceMessage += "Encoding UTF-8 was set.\n";
						FileMonitorService.WriteLog(this.PathToFile + ": encoding can't be set");
						FileMonitorService.WriteLog(this.PathToFile + " set encoding = UTF-8");
						this.CurrentEncoding = Encoding.UTF8;
					}

					ServiceMessage += "File offset"+this.PathToFile+ " : " + this.OffsetFile+ "\n";

					MonitorFile = new FileSystemWatcher(Path, filename);

					MonitorFile.Changed += MonitorFile_Changed;

					MonitorFile.EnableRaisingEvents = true;

					if (!File.Exists(this.PathToFile))
					{
						FileMonitorService.WriteLog(this.PathToFile + " not found");
						ServiceMessage += "File not found. File will be initialized after file is created.\n";
					}
					else
					{
						// Reads whatever lies past OffsetFile now, without waiting for a change;
						// the FullPath of these args is the directory plus the name.
						this.MonitorFile_Changed(null, new FileSystemEventArgs(WatcherChangeTypes.Changed, Path, filename));
					}
					ServiceMessage += "File was initialized.\n\n";
					FileMonitorService.WriteLog(this.PathToFile + " is initialized");
				}
			}
			catch
			{
				ServiceMessage += "File isn't initialized " + this.PathToFile + " \n";
				FileMonitorService.WriteLog(this.PathToFile + " : error is initialized");
			}

		}

		public string GetServiceMessage()
		{
			string ServMessage = this.ServiceMessage;
			if (!string.IsNullOrEmpty(this.ServiceMessage))
			{
				ServMessage = "File input:: " + PathToFile + "\n";
				ServMessage += this.ServiceMessage;
				this.ServiceMessage = string.Empty;
			}
			return ServMessage;
		}

		public string GetFileName()
		{
			return this.PathToFile.Substring(this.PathToFile.LastIndexOf('\\') + 1, this.PathToFile.Length - this.PathToFile.LastIndexOf('\\') - 1);
		}

		

		private void MonitorFile_Changed(object Sender, FileSystemEventArgs e)
		{
			lock (LockWrite)
			{
				string Message;
				string NewMessage;

				Message = string.Empty;
				NewMessage = string.Empty;
				// Each pass reads at most one block. ReadBlock returns empty at file end or on a
				// failed read, which ends the loop.
				while ((Message = this.ReadBlock(e.FullPath)) != string.Empty)
				{
					NewMessage += Message;
				}
				try
				{
					if (!string.IsNullOrEmpty(NewMessage))
					{
						// Append creates the output if needed, and ReadWrite sharing lets other
						// holders keep it open.
						using (FileStream WriteStream = File.Open(OutputFile, FileMode.Append, FileAccess.Write, FileShare.ReadWrite))
						using (StreamWriter Writer = new StreamWriter(WriteStream))
						{
							Writer.Write(NewMessage);
						}
					}
				}
				catch (Exception ex)
				{
					ServiceMessage += "Error writing to file " + this.OutputFile + " \n";
					FileMonitorService.WriteLog("Error writing file : " + this.OutputFile + " while processing " + e.FullPath +". Exeption: "+ex.Message);
				}
			}
		}

		private string ReadBlock(string PathToFile)
		{
			int Count = 0;
			long index = OffsetFile;
			char[] Buffer = new char[SizeReadBlock];
			string Message = string.Empty;
			FileStream Stream = null;

			try
			{
				Stream = File.Open(PathToFile, FileMode.Open, FileAccess.Read, FileShare.ReadWrite);
				if (index == Stream.Length)
				{
					Stream.Close();
					return string.Empty;
				}

				// An offset past the end means the file got shorter, so reading restarts from the
				// start; for example, an offset of 600 on a 500-byte file becomes 0.
				if (index > Stream.Length)
					index = 0;

				Stream.Seek(index, SeekOrigin.Begin);
				long Start = index;

				StreamReader Reader = new StreamReader(Stream, this.CurrentEncoding);
				Count = Reader.ReadBlock(Buffer, 0, SizeReadBlock);

				// When the block reaches the file end this position is final; otherwise it is
				// replaced below.
				index = Reader.BaseStream.Position;

				if (Count != 0)
				{
					Message = new string(Buffer.Take(Count).ToArray());

					// When the read stopped before end of file, text after the last '\n' is
					// dropped, and the offset is set to the byte that follows the text kept, so
					// the rest is read again next time. The reader buffers ahead, so its stream
					// position is not used for this. A block without '\n' is kept whole.
					if (!Reader.EndOfStream)
					{
						int Pos = Message.LastIndexOf('\n');

						if (Pos != -1)
							Message = Message.Substring(0, Pos);

						// The '\n' itself is cut along with the tail, so the next block begins
						// with it. For example, Start 100 with kept UTF-8 text "ab" gives 102.
						index = Start + Reader.CurrentEncoding.GetByteCount(Message);
					}
				}

				Reader.Close();
				Stream.Close();

				this.OffsetFile = index;

				return Message;
			}
			catch (Exception)
			{
				// Returning empty here also stops the read loop in MonitorFile_Changed.
				if (Stream != null)
					Stream.Close();
				FileMonitorService.WriteLog("Error reading file: " + PathToFile);
				ServiceMessage += "Error reading file" + PathToFile + " .\n";
				return string.Empty;
			}
		}
	}
}
