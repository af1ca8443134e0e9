/*
 * Platform-invoke declarations for creating and releasing semaphores in kernel32 and for
 * strong-name signature checks in mscoree, plus CryptoAPI flag and algorithm-id constants.
 */
using System;
using System.Runtime.InteropServices;

namespace A
{
	internal class NativeMethods
	{
		internal static IntPtr NullHandle = (IntPtr)0;

		internal const uint CryptMachineKeyset = 32u;

		internal const int AlgClassHash = 32768;

		internal const int AlgClassDataEncrypt = 24576;

		internal const int AlgTypeAny = 0;

		internal const int AlgTypeStream = 2048;

		internal const int AlgSidMd5 = 3;

		internal const int AlgSidSha1 = 4;

		internal const int AlgSidRc4 = 1;

		/// <summary>
		/// The combined ids are sums of class, type and sub-id: CalgMd5 = 32768 + 0 + 3 = 32771,
		/// CalgSha1 = 32768 + 0 + 4 = 32772, and CalgRc4 = 24576 + 2048 + 1 = 26625.
		/// </summary>
		internal const int CalgMd5 = 32771;

		internal const int CalgSha1 = 32772;

		internal const int CalgRc4 = 26625;

		/// <summary>
		/// With SetLastError set, a caller can read the Win32 error through
		/// Marshal.GetLastWin32Error after a failed call.
		/// </summary>
		[DllImport("kernel32.dll", EntryPoint="CreateSemaphore", CharSet=CharSet.Auto, SetLastError=true)]
		internal static extern IntPtr CreateSemaphore(IntPtr attributes, int initialCount, int maximumCount, string name);

		[DllImport("kernel32.dll", EntryPoint="ReleaseSemaphore", SetLastError=true)]
		internal static extern bool ReleaseSemaphore(IntPtr handle, int releaseCount, out int previousCount);

		[DllImport("mscoree.dll", EntryPoint="StrongNameSignatureVerificationEx", CharSet=CharSet.Unicode)]
		internal static extern bool StrongNameSignatureVerificationEx(string filePath, bool forceVerification, ref bool wasVerified);
	}
}
