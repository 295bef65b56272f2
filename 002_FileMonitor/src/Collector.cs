/*
 * Binds one XML Collector element to a list of source files and the output file they feed.
 * Initialize passes OutputFile to each source file. GetServiceMessage then drains pending text
 * from the collector and from every file, so calling it after Initialize reports the setup.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;

namespace FileMonitor
{
	[XmlRoot(ElementName = "Collector")]
	public class Collector
	{
		[XmlElement(ElementName = "InputFile")]
		public List<SourceFile> InputFiles;

		[XmlElement(ElementName = "OutputFile")]
		public string OutputFile;

		string ServiceMessage = String.Empty;

		public Collector()
		{ }

		public void Initialize()
		{
			ServiceMessage = "Initializing files for output: " + OutputFile + "\n";
			if (InputFiles != null)
			{
				for (int cnt = 0; cnt < InputFiles.Count; cnt++)
				{
					InputFiles[cnt].Initialize(OutputFile);
				}
			}
		}

		public string GetServiceMessage()
		{
			string ServMessage = string.Empty;
			if (!string.IsNullOrEmpty(ServiceMessage))
			{
				ServMessage += ServiceMessage + "\n";
				// Cleared once read, so each message is returned only once.
				ServiceMessage = string.Empty;
			}

			if (InputFiles != null)
			{
				for (int cnt = 0; cnt < InputFiles.Count; cnt++)
				{
					ServMessage += InputFiles[cnt].GetServiceMessage();
				}
			}
			return ServMessage;
		}
	}
}
