using System;
using System.Collections;
using System.IO;
using System.Windows.Forms;
using System.Drawing;
using System.Drawing.Imaging;

using NationalInstruments;
using NationalInstruments.TestStand.Interop.API;
using NationalInstruments.TestStand.TSUtils;
using Win32Interop;

namespace NationalInstruments.TestStand.WorkspaceDocumentation
{
	/// <summary>
	/// Collects bitmaps keyed by a .png file name so each distinct image is written only once.
	/// </summary>
	public class ImageHelper
	{
		// save images in a hashtable
		private Hashtable mImages;

		/// <summary>
		/// TSImages must be initialized before AddInternalIcon reads its image list.
		/// </summary>
		public ImageHelper(Engine engine)
		{
			TSImages.Initialize(engine);

			mImages = new Hashtable();
		}

		/// <summary>
		/// Add TestStand internal system images to the image list.
		/// </summary>
		public string AddInternalIcon(string name)
		{
			// Casing of extension doesn't matter.
			string key = Path.ChangeExtension(Path.GetFileName(name.Replace('\\', '/')), ".png");
			// Key is the bare name as .png, e.g. "NI_SequenceEditor\StepSettings\ni_Browse.ico"
			// gives "ni_Browse.png"; the first image stored under a key is kept.
			if (!mImages.ContainsKey(key))
			{
				// internal system tsimages are in the form of Icons (ico)
				if (TSImages.ImageList.Images.ContainsKey(name))
				{
					mImages.Add(key, new Bitmap(TSImages.ImageList.Images[name]));
				}
			}
			// The key is returned even when no image was found for the name.
			return key;
		}

		/// <summary>
		/// Add an icons corresponding to the file to the image list
		/// </summary>
		public string AddFileIcon(string path)
		{
			string key = "";
			string extension = Path.GetExtension(path);

			// An .exe gets one entry per file name, while other files share one per extension,
			// e.g. "a.seq" and "b.seq" both map to ".seq.png".
			if (string.IsNullOrEmpty(extension))
				key = AddInternalIcon("ni_file_not_found.ico");
			else if (extension.Equals(".exe", StringComparison.OrdinalIgnoreCase))
				key = Path.ChangeExtension(Path.GetFileName(path), ".png");
			else // casing of extension doesn't matter
				key = extension + ".png";

			// For shared extension keys, the first file seen supplies the icon.
			if (!mImages.ContainsKey(key))
			{
				//create icon for each file and add to the image list
				using (Icon icon = WindowsFunction.GetIconAssociatedWithFile(path))
				{
					// an icons corresponding to the file will be returned if avaialble
					if (icon != null)
					{
						mImages.Add(key, icon.ToBitmap());
					}
				}
			}
			return key;
		}

		/// <summary>
		/// Write the images in the image list to the specified path 
		/// </summary>
		public void WriteIconsToFiles(string path)
		{
			//create directory in case it doesn't exist
			Directory.CreateDirectory(path);

			foreach (string key in mImages.Keys)
			{
				string destination = Path.Combine(path, key);

				//Get Image from images list and save it to an Icons folder inside the location indicated by the user
				((Bitmap)mImages[key]).Save(destination, ImageFormat.Png);
			}
		}
	}
}
