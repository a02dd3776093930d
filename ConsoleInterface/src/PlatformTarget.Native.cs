using System;
using System.Runtime.InteropServices;

namespace ConsoleInterface
{
    public partial class PlatformTarget
    {
        /// <summary>
        /// The target's name, as its platform's tools library reports it.
        /// </summary>
        public unsafe string Name
        {
            get
            {
                GetTargetNameDelegate GetTargetName = Marshal.GetDelegateForFunctionPointer<GetTargetNameDelegate>(mOwner.ConsoleSupport->GetTargetName);
                return Marshal.PtrToStringUni(GetTargetName(mHandle));
            }
        }

        /// <summary>
        /// Whether this is the platform's default target.
        /// </summary>
        public unsafe bool IsDefault
        {
            get
            {
                IsDefaultTargetDelegate IsDefaultTarget = Marshal.GetDelegateForFunctionPointer<IsDefaultTargetDelegate>(mOwner.ConsoleSupport->IsDefaultTarget);
                return IsDefaultTarget(mHandle);
            }
        }

        /// <summary>
        /// Makes a folder, with its parents, on the target.
        /// </summary>
        public unsafe bool MakeDirectory(string RemotePath)
        {
            MakeDirectoryDelegate MakeDirectoryOnTarget = Marshal.GetDelegateForFunctionPointer<MakeDirectoryDelegate>(mOwner.ConsoleSupport->MakeDirectory);
            return MakeDirectoryOnTarget(mHandle, RemotePath);
        }

        /// <summary>
        /// Whether the PC file must be copied to the target, or the other way round with bReverse.
        /// </summary>
        public unsafe bool NeedsToCopyFile(string PCFile, string RemoteFile, bool bReverse)
        {
            NeedsToCopyFileDelegate NeedsToCopy = Marshal.GetDelegateForFunctionPointer<NeedsToCopyFileDelegate>(mOwner.ConsoleSupport->NeedsToCopyFile);
            return NeedsToCopy(mHandle, PCFile, RemoteFile, bReverse);
        }

        /// <summary>
        /// Copies a PC file, relative to the working folder, to the target.
        /// </summary>
        public unsafe bool CopyFileToTarget(string PCFile, string RemoteFile)
        {
            CopyFileToTargetDelegate CopyFile = Marshal.GetDelegateForFunctionPointer<CopyFileToTargetDelegate>(mOwner.ConsoleSupport->CopyFileToTarget);
            return CopyFile(mHandle, PCFile, RemoteFile);
        }
    }
}
