/*
 * Exposes interface strings as static properties, each looking up its own name as a key in the
 * Cartographer.Resources.Strings resources embedded in the executing assembly. The static
 * constructor creates the ResourceManager once, before any property is read.
 */
using System.Resources;
using System.Reflection;

namespace Cartographer
{
	public class Resources
	{
		public class Strings
		{
			static ResourceManager resources;

			static Strings()
			{
				resources = new ResourceManager("Cartographer.Resources.Strings", Assembly.GetExecutingAssembly());
			}

			#region Properties

			public static string DataLoadFailed 
			{
				get
				{
					// GetString resolves against the current UI culture and returns null if the
					// key is absent.
					return resources.GetString("DataLoadFailed");
				}
			}
			public static string NoSelection 
			{
				get
				{
					return resources.GetString("NoSelection");
				}
			}
			public static string FileNameMismatch 
			{
				get
				{
					return resources.GetString("FileNameMismatch");
				}
			}
			public static string FileSizeMismatch 
			{
				get
				{
					return resources.GetString("FileSizeMismatch");
				}
			}
			public static string SaveError 
			{
				get
				{
					return resources.GetString("SaveError");
				}
			}
			public static string Complete 
			{
				get
				{
					return resources.GetString("Complete");
				}
			}

			#endregion
		}
	}
}
