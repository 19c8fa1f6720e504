/*
 * Detects the media type of a byte buffer by calling the Windows urlmon FindMimeFromData function,
 * using one of two import declarations whose integer widths match the process pointer size. The
 * native result string is copied into a managed string and then freed. Any failure falls back to a
 * generic binary type.
 */
using System;
using System.Runtime.InteropServices;

namespace InvoiceOne.DI.Helpers
{
	public static class MediaTypeAttachHelper
	{
		[DllImport(dllName: "urlmon.dll", EntryPoint = "FindMimeFromData", CharSet = CharSet.Auto)]
		private static extern UInt64 FindMimeFromData(
			UInt64 pBC,
			[MarshalAs(UnmanagedType.LPStr)] string pwzUrl,
			[MarshalAs(UnmanagedType.LPArray)] byte[] pBuffer,
			UInt64 cbSize,
			[MarshalAs(UnmanagedType.LPStr)] string pwzMimeProposed,
			UInt64 dwMimeFlags,
			out UInt64 ppwzMimeOut,
			UInt64 dwReserverd);

		/// <summary>
		/// Same native entry point as above, with 32-bit widths, used when the process pointer size
		/// is four bytes.
		/// </summary>
		[DllImport(dllName: "urlmon.dll", EntryPoint = "FindMimeFromData", CharSet = CharSet.Auto)]
		private static extern UInt32 FindMimeFromData(
					UInt32 pBC,
					[MarshalAs(UnmanagedType.LPStr)] string pwzUrl,
					[MarshalAs(UnmanagedType.LPArray)] byte[] pBuffer,
					UInt32 cbSize,
					[MarshalAs(UnmanagedType.LPStr)] string pwzMimeProposed,
					UInt32 dwMimeFlags,
					out UInt32 ppwzMimeOut,
					UInt32 dwReserverd);

		/// <summary>
		/// Caps how many leading bytes are sampled: a 1000-byte buffer sends 256, a 100-byte buffer
		/// sends 100.
		/// </summary>
		public static UInt32 MimeSampleSize = 256;
		public static UInt64 MimeSampleSize64 = 256;
		public static string DefaultMimeType = "application/octet-stream";

		public static string GetMimeFromBytes(byte[] data)
		{
			try
			{
				if (IsEnvironment64Bits())
				{
					UInt64 mimeType;
					_ = FindMimeFromData(0, null, data, Math.Min((UInt64)data.Length, MimeSampleSize64), null, 0, out mimeType, 0);
					var mimeTypePtr = new IntPtr((long)mimeType);
					string mime = Marshal.PtrToStringUni(mimeTypePtr);
					// Released only after the text has been copied into the managed string.
					Marshal.FreeCoTaskMem(mimeTypePtr);
					return mime ?? DefaultMimeType;
				}
				else
				{
					UInt32 mimeType;
					_ = FindMimeFromData(0, null, data, Math.Min((UInt32)data.Length, MimeSampleSize), null, 0, out mimeType, 0);
					var mimeTypePtr = new IntPtr((long)mimeType);
					string mime = Marshal.PtrToStringUni(mimeTypePtr);
					Marshal.FreeCoTaskMem(mimeTypePtr);
					return mime ?? DefaultMimeType;
				}
			}
			catch (Exception)
			{
				// Covers failures such as a null data array or an unavailable urlmon.dll.
				return DefaultMimeType;
			}
		}

		static bool IsEnvironment64Bits()
		{
			// An eight-byte pointer means a 64-bit process.
			return IntPtr.Size == 8;
		}

	}
}
