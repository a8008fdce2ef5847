// Stand-in for TestStand's TSUtils TSImages. TestStand's art is not here: each image that the tool asks
// for is a blank placeholder under its name. Not TestStand itself; see README.md.
using System.Drawing;
using System.Windows.Forms;
using NationalInstruments.TestStand.Interop.API;

namespace NationalInstruments.TestStand.TSUtils
{
	public static class TSImages
	{
		private static ImageList mImageList = CreateImageList();

		/// <summary>
		/// TestStand's images by name; usable before Initialize.
		/// </summary>
		public static ImageList ImageList
		{
			get { return mImageList; }
		}

		/// <summary>
		/// The placeholders are in place from the start: there is no art to load.
		/// </summary>
		public static void Initialize(Engine engine)
		{
		}

		public static Icon GetTestStandIcon(Engine engine)
		{
			// This stub gives a blank 16x16 icon rather than TestStand's own.
			return Icon.FromHandle(new Bitmap(16, 16).GetHicon());
		}

		private static ImageList CreateImageList()
		{
			ImageList imageList = new ImageList();
			string[] names = {
				"NI_SequenceEditor\\StepSettings\\ni_Browse.ico",
				"NI_SequenceEditor\\Workspace\\ni_file_not_found.ico",
				"NI_SequenceEditor\\Workspace\\ni_SCC_Checked_Out.ico",
				"NI_SequenceEditor\\Workspace\\ni_SCC_Dual_Checked_Out.ico",
				"NI_SequenceEditor\\Workspace\\ni_SCC_Locked.ico",
				"NI_SequenceEditor\\Workspace\\ni_SCC_Locked_Other_Checkout.ico",
				"ni_file_not_found.ico",
				"ni_folder_opened.ico" };
			foreach (string name in names)
			{
				imageList.Images.Add(name, new Bitmap(16, 16));
			}
			return imageList;
		}
	}
}
