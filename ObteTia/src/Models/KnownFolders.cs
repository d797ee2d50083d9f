/*
 * Maps the Documents and Downloads folder values to shell known-folder GUIDs and asks shell32 for
 * that folder's path.
 */
using System;
using System.Runtime.InteropServices;
using System.Collections.Generic;

namespace ObteTia.Models
{
	public static class KnownFolders
	{

		[DllImport("shell32", CharSet = CharSet.Unicode, ExactSpelling = true, PreserveSig = false)]
		static extern string SHGetKnownFolderPath([MarshalAs(UnmanagedType.LPStruct)] Guid rfid, uint dwFlags, nint hToken = default);

		public static Dictionary<KnownFolder,Guid> _knownFolderGuids = new Dictionary<KnownFolder,Guid>();

		/// <summary>
		/// Both entries are rewritten on each call, and any other folder value has no entry, so the
		/// lookup throws KeyNotFoundException. Because PreserveSig is false, a failing shell result
		/// is raised as an exception.
		/// </summary>
		public static string GetPath(KnownFolder folder)
		{
			_knownFolderGuids[KnownFolder.Documents] = new Guid("FDD39AD0-238F-46AF-ADB4-6C85480369C7");
			_knownFolderGuids[KnownFolder.Downloads] = new Guid("374DE290-123F-4565-9164-39C4925E467B");

			return SHGetKnownFolderPath(_knownFolderGuids[folder], 0);
		}
	}
}
