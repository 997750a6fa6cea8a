/*
 * Captures a snapshot of host hardware, software and three configured directories as nested
 * classes with public fields. Building a SystemInformation lists the config, media and log
 * directories from disk at once, using paths from Common.Settings.FileSystem. The hardware lists
 * start empty, and the memory and software strings start null, for other code to fill. GetDelta
 * compares two snapshots section by section and returns a fresh snapshot that carries new values
 * only for the sections that differ.
 */
using System;
using System.Collections.Generic;

namespace DrariRen.DraveVo.MiddleLayer.Common
{
	#region Using
	using System;
	using System.Collections.Generic;
	using System.IO;
	#endregion

	// Maintains system information
	public class SystemInformation
	{
		#region Struct Declarations
		/// <summary>
		/// The processor, drive and graphics lists start empty, and Memory holds an instance whose
		/// TotalBytes is null.
		/// </summary>
		public class HardwareInfo
		{
			#region ProcessorInfo Structure Declaration
			public class ProcessorInfo
			{
				#region Variable Declarations
				public string Name;
				/// <summary>
				/// Speed is text, so GetDelta treats "2.0" and "2.00" as different values.
				/// </summary>
				public string Speed;
				#endregion

				#region Constructor
				private ProcessorInfo()
				{
				}

				public ProcessorInfo(
					string name,
					string speed
					)
				{
					this.Name = name;
					this.Speed = speed;
				}
				#endregion
			}
			#endregion

			#region MemoryInfo Structure Declaration
			public class MemoryInfo
			{
				#region Variable Declarations
				/// <summary>
				/// Stored as a string, so the comparison in GetDelta is by exact text, not by
				/// numeric size.
				/// </summary>
				public string TotalBytes;
				#endregion

				#region Constructor
				public MemoryInfo()
				{
				}

				public MemoryInfo(
					string totalBytes
					)
				{
					this.TotalBytes = totalBytes;
				}
				#endregion
			}
			#endregion

			#region DriveInfo Structure Declaration
			/// <summary>
			/// This nested DriveInfo shadows System.IO.DriveInfo, so within SystemInformation the
			/// short name means this class.
			/// </summary>
			public class DriveInfo
			{
				#region Variable Declarations
				public string Name;
				public long TotalBytes;
				/// <summary>
				/// AvailableBytes is part of the drive equality check, so any change in free space
				/// marks the whole drive list as changed.
				/// </summary>
				public long AvailableBytes;
				public string Format;
				public string Type;
				#endregion

				#region Constructor
				private DriveInfo()
				{
				}

				public DriveInfo(
					string name,
					long totalBytes,
					long availableBytes,
					string format,
					string type
					)
				{
					this.Name = name;
					this.TotalBytes = totalBytes;
					this.AvailableBytes = availableBytes;
					this.Format = format;
					this.Type = type;
				}
				#endregion
			}
			#endregion
			
			#region GraphicsControllerInfo Structure Declaration
			public class GraphicsControllerInfo
			{
				#region Variable Declarations
				public string Name;
				public string ResolutionX;
				public string ResolutionY;
				#endregion

				#region Constructor
				private GraphicsControllerInfo()
				{
				}

				public GraphicsControllerInfo(
					string name,
					string resolutionX,
					string resolutionY
					)
				{
					this.Name = name;
					this.ResolutionX = resolutionX;
					this.ResolutionY = resolutionY;
				}
				#endregion
			}
			#endregion
			
			#region Variable Declarations
			public List<ProcessorInfo> Processors;
			public MemoryInfo Memory;
			public List<DriveInfo> Drives;
			public List<GraphicsControllerInfo> GraphicsControllers;
			#endregion

			#region Constructor
			public HardwareInfo()
			{
				this.Processors = new List<ProcessorInfo>();
				this.Memory = new MemoryInfo();
				this.Drives = new List<DriveInfo>();
				this.GraphicsControllers = new List<GraphicsControllerInfo>();
			}
			#endregion
		}

		public class SoftwareInfo
		{
			#region OperatingSystemInfo Structure Declaration
			public class OperatingSystemInfo
			{
				#region Variable Declarations
				public string Name;
				public string Version;
				#endregion

				#region Constructor
				public OperatingSystemInfo()
				{
				}

				public OperatingSystemInfo(
					string name,
					string version
					)
				{
					this.Name = name;
					this.Version = version;
				}
				#endregion
			}
			#endregion
			
			#region DotNetFrameworkInfo Structure Declaration
			public class DotNetFrameworkInfo
			{
				#region Variable Declarations
				public string Version;
				#endregion

				#region Constructor
				public DotNetFrameworkInfo()
				{
				}

				public DotNetFrameworkInfo(
					string version
					)
				{
					this.Version = version;
				}
				#endregion
			}
			#endregion

			#region Variable Declaration
			public OperatingSystemInfo OperatingSystem;
			public DotNetFrameworkInfo DotNetFramework;
			#endregion
			
			#region Constructor
			public SoftwareInfo()
			{
				this.OperatingSystem = new OperatingSystemInfo();
				this.DotNetFramework = new DotNetFrameworkInfo();
			}
			#endregion
		}

		/// <summary>
		/// The nested Directory and File types hide the System.IO names here, which is why the
		/// listing code uses DirectoryInfo and FileInfo.
		/// </summary>
		public class FileSystemInfo
		{
			#region Directory Structure Declaration
			public class Directory
			{
				public class File
				{
					#region Variable Declarations
					public string Name;
					public long Size;
					#endregion

					#region Constructor
					private File()
					{
					}

					public File(
						string name,
						long size
						)
					{
						this.Name = name;
						this.Size = size;
					}
					#endregion
				}
				
				#region Variable Declarations
				public string Name;
				public List<File> Files;
				#endregion

				#region Constructor
				private Directory()
				{
				}

				/// <summary>
				/// Files are read from disk during construction. GetFiles() with no arguments lists
				/// only the top level, not subdirectories, and a path that does not exist makes it
				/// throw DirectoryNotFoundException, so the enclosing constructors fail too.
				/// </summary>
				public Directory(
					string name
					)
				{
					this.Name = name;
					this.Files = new List<File>();

					DirectoryInfo directoryInfo = new DirectoryInfo(name);
					FileInfo[] fileInfos = directoryInfo.GetFiles();

					foreach (FileInfo fileInfo in fileInfos)
					{
						// FileInfo.Length is the size in bytes.
						this.Files.Add(new File(fileInfo.Name, fileInfo.Length));
					}
				}
				#endregion
			}
			#endregion
			
			#region Variable Declarations
			public Directory ConfigDirectory;
			public Directory MediaDirectory;
			public Directory LogDirectory;
			#endregion

			#region Constructor
			/// <summary>
			/// Each construction lists three directories. This also happens for the empty result
			/// object that GetDelta creates.
			/// </summary>
			public FileSystemInfo()
			{
				this.ConfigDirectory = new Directory(Common.Settings.FileSystem.ConfigDirectory);
				this.MediaDirectory = new Directory(Common.Settings.FileSystem.MediaDirectory);
				this.LogDirectory = new Directory(Common.Settings.FileSystem.LogDirectory);
			}
			#endregion
		}
		#endregion

		#region Variable Declarations
		public HardwareInfo Hardware;
		public SoftwareInfo Software;
		public FileSystemInfo FileSystem;
		#endregion

		#region Constructor
		public SystemInformation()
		{
			this.Hardware = new HardwareInfo();
			this.Software = new SoftwareInfo();
			this.FileSystem = new FileSystemInfo();
		}
		#endregion

		#region Public Methods
		/// <summary>
		/// Neither argument is modified. Copied list entries are the same objects as in
		/// newSystemInfo, because AddRange copies references. The result's FileSystem section is a
		/// fresh disk listing, not a comparison of the two inputs.
		/// </summary>
		public static SystemInformation GetDelta(
			SystemInformation originalSystemInfo,
			SystemInformation newSystemInfo)
		{
			SystemInformation deltaInfo = new SystemInformation();

			// Processor Information
			bool isChanged = false;

			// A count difference alone marks a change. Otherwise entries are paired by index, so
			// the same processors in a different order also count as changed.
			if (newSystemInfo.Hardware.Processors.Count != originalSystemInfo.Hardware.Processors.Count)
			{
				isChanged = true;
			}
			else
			{
				for (int i = 0; i < newSystemInfo.Hardware.Processors.Count; i++)
				{
					HardwareInfo.ProcessorInfo newProcessorInfo = newSystemInfo.Hardware.Processors[i];
					HardwareInfo.ProcessorInfo originalProcessorInfo = originalSystemInfo.Hardware.Processors[i];

					if ((newProcessorInfo.Name != originalProcessorInfo.Name) ||
						(newProcessorInfo.Speed != originalProcessorInfo.Speed))
					{
						isChanged = true;
					}
				}
			}

			if (isChanged)
			{
				// The whole new list is copied, not just the differing entries. For example, with
				// two processors where only the second was renamed, both appear in the delta.
				deltaInfo.Hardware.Processors.AddRange(newSystemInfo.Hardware.Processors);
			}
			
			// Memory Information
			isChanged = false;

			// When the values are equal, the result's TotalBytes stays null.
			if (newSystemInfo.Hardware.Memory.TotalBytes != originalSystemInfo.Hardware.Memory.TotalBytes)
			{
				deltaInfo.Hardware.Memory.TotalBytes = newSystemInfo.Hardware.Memory.TotalBytes;
			}
			
			// Drive Information
			isChanged = false;

			// Drives follow the same rules as processors: a count difference, or any field
			// difference at the same index, copies the full new list.
			if (newSystemInfo.Hardware.Drives.Count != originalSystemInfo.Hardware.Drives.Count)
			{
				isChanged = true;
			}
			else
			{
				for (int i = 0; i < newSystemInfo.Hardware.Drives.Count; i++)
				{
					HardwareInfo.DriveInfo newDriveInfo = newSystemInfo.Hardware.Drives[i];
					HardwareInfo.DriveInfo originalDriveInfo = originalSystemInfo.Hardware.Drives[i];

					if ((newDriveInfo.Name != originalDriveInfo.Name) ||
						(newDriveInfo.AvailableBytes != originalDriveInfo.AvailableBytes) ||
						(newDriveInfo.TotalBytes != originalDriveInfo.TotalBytes) ||
						(newDriveInfo.Format != originalDriveInfo.Format) ||
						(newDriveInfo.Type != originalDriveInfo.Type))
					{
						isChanged = true;
					}
				}
			}

			if (isChanged)
			{
				deltaInfo.Hardware.Drives.AddRange(newSystemInfo.Hardware.Drives);
			}

			// Graphics Controller Information
			isChanged = false;

			// Graphics controllers use the same count-then-index comparison as processors and
			// drives.
			if (newSystemInfo.Hardware.GraphicsControllers.Count != originalSystemInfo.Hardware.GraphicsControllers.Count)
			{
				isChanged = true;
			}
			else
			{
				for (int i = 0; i < newSystemInfo.Hardware.GraphicsControllers.Count; i++)
				{
					HardwareInfo.GraphicsControllerInfo newGraphicsControllerInfo = newSystemInfo.Hardware.GraphicsControllers[i];
					HardwareInfo.GraphicsControllerInfo originalGraphicsControllerInfo = originalSystemInfo.Hardware.GraphicsControllers[i];

					if ((newGraphicsControllerInfo.Name != originalGraphicsControllerInfo.Name) ||
						(newGraphicsControllerInfo.ResolutionX != originalGraphicsControllerInfo.ResolutionX) ||
						(newGraphicsControllerInfo.ResolutionY != originalGraphicsControllerInfo.ResolutionY))
					{
						isChanged = true;
					}
				}
			}

			if (isChanged)
			{
				deltaInfo.Hardware.GraphicsControllers.AddRange(newSystemInfo.Hardware.GraphicsControllers);
			}

			// Operating System Information
			isChanged = false;

			// Name and version are copied together when either one differs, so a version-only
			// change still carries the name.
			if ((newSystemInfo.Software.OperatingSystem.Name != originalSystemInfo.Software.OperatingSystem.Name) ||
				(newSystemInfo.Software.OperatingSystem.Version != originalSystemInfo.Software.OperatingSystem.Version))
			{
				deltaInfo.Software.OperatingSystem.Name = newSystemInfo.Software.OperatingSystem.Name;
				deltaInfo.Software.OperatingSystem.Version = newSystemInfo.Software.OperatingSystem.Version;
			}

			// Dot Net Framework Information
			isChanged = false;

			// When the versions are equal, the result's Version stays null.
			if (newSystemInfo.Software.DotNetFramework.Version != originalSystemInfo.Software.DotNetFramework.Version)
			{
				deltaInfo.Software.DotNetFramework.Version = newSystemInfo.Software.DotNetFramework.Version;
			}
			
			// In the result, sections that matched hold empty lists or null strings; sections that
			// differed hold the values from newSystemInfo.
			return deltaInfo;
		}
		#endregion
	}
}
