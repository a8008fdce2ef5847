// Stand-in for Win32Interop's WindowsFunction: hands on to System.Drawing. Not the real library; see README.md.
using System.Drawing;

namespace Win32Interop
{
	public static class WindowsFunction
	{
		/// <summary>
		/// The icon that the system associates with the file.
		/// </summary>
		public static Icon GetIconAssociatedWithFile(string path)
		{
			return Icon.ExtractAssociatedIcon(path);
		}
	}
}
