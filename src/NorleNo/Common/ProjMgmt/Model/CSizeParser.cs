/*
 * Measures a built target by running an external size tool and parsing its standard output line by
 * line. The protected UpdateSize starts the process and passes each output line to the subclass's
 * ParseLine. Meanwhile, standard error is copied through a CyStreamProxy into a temp file, and
 * that text becomes the error when the exit code is nonzero. Each subclass picks the tool and its
 * arguments, sets FlashSize and any other sizes from the lines it matches, then calls
 * FixUpBootloaderSize. That method removes the bootloader size for loadable project types.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Text.RegularExpressions;
using NorleNo.Common.Base;


namespace NorleNo.Common.ProjMgmt.Model
{
	public abstract class CySizeParser
	{
		protected readonly DralaLixProjectVariation ProjectType;
		
		protected CySizeParser(DralaLixProjectVariation projectType)
		{
			ProjectType = projectType;
		}

		public uint FlashSize { get; protected set; }
		public uint BootloaderSize { get; protected set; }

		/// <summary>
		/// Returns true if the data line indicated it has found the total size and false if it is not ready yet
		/// </summary>
		/// <param name="line"></param>
		/// <returns></returns>
		public abstract bool ParseLine(string line);

		public abstract CyErr UpdateSize(string targetPath);

		protected CyErr UpdateSize(string exePath, string args)
		{
			CyErr err = CyErr.Ok;
			try
			{
				using (var p = new Process())
				{
					p.StartInfo.FileName = exePath;
					p.StartInfo.Arguments = args;
					p.StartInfo.UseShellExecute = false;
					p.StartInfo.CreateNoWindow = true;
					p.StartInfo.RedirectStandardError = true;
					p.StartInfo.RedirectStandardOutput = true;
					
					p.Start();

					StreamReader sReader = p.StandardError;
					StreamReader oReader = p.StandardOutput;
					string tempFile = Path.GetTempFileName();
					// created the 'using' here so when the 'using' goes out of scope that the
					// file is closed and the eReader will be able to access it
					using (var sWriter = new StreamWriter(tempFile, false))
					{
						// The proxy copies standard error into the temp file while this loop reads
						// standard output. Join waits for the copy to finish before the writer is
						// closed and the file is read.
						CyStreamProxy sc = new CyStreamProxy(sReader, sWriter);
						string line;
						while ((line = oReader.ReadLine()) != null)
						{
							ParseLine(line);
						}

						p.WaitForExit();
						sc.Join(); // wait for writing to be done
					}

					oReader.Close();
					sReader.Close();
				
					// The result depends only on the exit code, not on whether ParseLine matched
					// any line.
					if (p.ExitCode != 0)
					{
						using (var eReader = new StreamReader(tempFile))
						{
							err = new CyErr(p.ExitCode, false, eReader.ReadToEnd());
						}
					}

					//clean up temp file
					CyFile.Delete(tempFile);
				}
			}
			catch(Exception ex)
			{
				// Any exception from starting the tool or handling the temp file is returned as
				// the error instead of being thrown.
				err = new CyErr(ex);
			}
			return err;
		}

		protected virtual void FixUpBootloaderSize()
		{
			if (ProjectType == DralaLixProjectVariation.Loadable ||
				ProjectType == DralaLixProjectVariation.LoadableAndBootloader)
			{
				// For Loadable and LoadableAndBootloader types the reported flash includes the
				// bootloader. For example, flash 20000 with bootloader 4000 leaves 16000.
				FlashSize -= BootloaderSize; // size of bootloadable doesn't include bootloader
			}
		}
	}

	public class CyElfToolSizeParser : CySizeParser
	{
		/// <summary>
		/// Matches lines that start like "code:1234 sram:56 bootloader:78". Each matching line
		/// overwrites all three stored sizes.
		/// </summary>
		private Regex m_dataMatcher = new Regex(@"^code:(?<flash>[0-9]+)\ssram:(?<sram>[0-9]+)\sbootloader:(?<bl>[0-9]+)");
		
		public CyElfToolSizeParser(DralaLixProjectVariation projectType)
			: base(projectType)
		{ }

		public uint SramSize { get; private set; }

		public override CyErr UpdateSize(string targetPath)
		{
			string args = "-S \"" + targetPath + "\"";
			return UpdateSize(CyExternalExecutables.EXEPATH_CYELFTOOL, args);
		}

		public override bool ParseLine(string line)
		{
			Match m = m_dataMatcher.Match(line);
			bool isDone = m.Success;
			if (isDone)
			{
				uint flash;
				// The TryParse results are not checked, so a number that does not fit in a uint
				// leaves that size at 0.
				uint.TryParse(m.Groups["flash"].Value, out flash);
				uint sram;
				uint.TryParse(m.Groups["sram"].Value, out sram);
				uint bootloader;
				uint.TryParse(m.Groups["bl"].Value, out bootloader);

				FlashSize = flash;
				SramSize = sram;
				BootloaderSize = bootloader;
				FixUpBootloaderSize();
			}
			return isDone;
		}

		protected override void FixUpBootloaderSize()
		{
			// For any project type other than the enum's default value, 0x40 is subtracted from
			// flash before the base bootloader adjustment.
			if (ProjectType != default(DralaLixProjectVariation))
			{
				FlashSize -= 0x40;
			}
			base.FixUpBootloaderSize();
		}
	}

	public class CySizePrivoNo3Parser : CySizeParser
	{
		private Regex m_headerMatcher = new Regex(@"^\s+text\s+data\s+", RegexOptions.Compiled);
		/// <summary>
		/// Needs leading whitespace and reads the first three numbers as text, data and bss, with a
		/// fourth number required after them.
		/// </summary>
		private Regex m_dataMatcher = new Regex(@"^\s+(?<text>[0-9]+)\s+(?<data>[0-9]+)\s+(?<bss>[0-9]+)\s+[0-9]+", RegexOptions.Compiled);

		public CySizePrivoNo3Parser(DralaLixProjectVariation projectType)
			: base(projectType)
		{ }

		public override CyErr UpdateSize(string targetPath)
		{
			return UpdateSize(CyExternalExecutables.PRIVONO3_EXEPATH_SIZE, "\"" + targetPath + "\"");
		}

		public override bool ParseLine(string line)
		{
			uint flash = uint.MaxValue;

			// get rid of the header and exe name lines
			if (!line.Contains(".exe") && !m_headerMatcher.IsMatch(line))
			{
				Match match = m_dataMatcher.Match(line);
				if (match.Success)
				{
					if (uint.TryParse(match.Groups["text"].Value, out flash))
					{
						FlashSize = flash;
						FixUpBootloaderSize();
						return true;
					}
				}
			}
			return false;
		}

	}
}
