namespace FileBrowser
{
    using System.CodeDom.Compiler;
    using System.ComponentModel;
    using System.Diagnostics;
    using System.Globalization;
    using System.Resources;

    [GeneratedCode("System.Resources.Tools.StronglyTypedResourceBuilder", "4.0.0.0"), DebuggerNonUserCode]
    public class StringLibrary
    {
        private static ResourceManager resourceMan;
        private static CultureInfo resourceCulture;

        internal StringLibrary()
        {
        }

        [EditorBrowsable(EditorBrowsableState.Advanced)]
        public static ResourceManager ResourceManager
        {
            get
            {
                if (object.ReferenceEquals(resourceMan, null))
                {
                    ResourceManager manager = new ResourceManager("FileBrowser.StringLibrary", typeof(StringLibrary).Assembly);
                    resourceMan = manager;
                }
                return resourceMan;
            }
        }

        [EditorBrowsable(EditorBrowsableState.Advanced)]
        public static CultureInfo Culture
        {
            get
            {
                return resourceCulture;
            }
            set
            {
                resourceCulture = value;
            }
        }

        public static string CancelButtonText
        {
            get
            {
                return ResourceManager.GetString("CancelButtonText", resourceCulture);
            }
        }

        public static string CancelChangesButtonCaption
        {
            get
            {
                return ResourceManager.GetString("CancelChangesButtonCaption", resourceCulture);
            }
        }

        public static string CancelEditOperationButtonText
        {
            get
            {
                return ResourceManager.GetString("CancelEditOperationButtonText", resourceCulture);
            }
        }

        public static string CannotRenameFolderErrorMessage
        {
            get
            {
                return ResourceManager.GetString("CannotRenameFolderErrorMessage", resourceCulture);
            }
        }

        public static string ConfirmDeleteDialogText
        {
            get
            {
                return ResourceManager.GetString("ConfirmDeleteDialogText", resourceCulture);
            }
        }

        public static string ConfirmDeleteDialogTitle
        {
            get
            {
                return ResourceManager.GetString("ConfirmDeleteDialogTitle", resourceCulture);
            }
        }

        public static string ConfirmOverwriteDialogTitle
        {
            get
            {
                return ResourceManager.GetString("ConfirmOverwriteDialogTitle", resourceCulture);
            }
        }

        public static string ConfirmOverwriteText
        {
            get
            {
                return ResourceManager.GetString("ConfirmOverwriteText", resourceCulture);
            }
        }

        public static string ConflictCheckboxText
        {
            get
            {
                return ResourceManager.GetString("ConflictCheckboxText", resourceCulture);
            }
        }

        public static string ConflictResolutionDialogDescription
        {
            get
            {
                return ResourceManager.GetString("ConflictResolutionDialogDescription", resourceCulture);
            }
        }

        public static string CopyFileButtonCaption
        {
            get
            {
                return ResourceManager.GetString("CopyFileButtonCaption", resourceCulture);
            }
        }

        public static string CopyFileDialogTitle
        {
            get
            {
                return ResourceManager.GetString("CopyFileDialogTitle", resourceCulture);
            }
        }

        public static string CopyFileNamePrefix
        {
            get
            {
                return ResourceManager.GetString("CopyFileNamePrefix", resourceCulture);
            }
        }

        public static string CopyText
        {
            get
            {
                return ResourceManager.GetString("CopyText", resourceCulture);
            }
        }

        public static string CreateDirButtonCaption
        {
            get
            {
                return ResourceManager.GetString("CreateDirButtonCaption", resourceCulture);
            }
        }

        public static string CreateDirectoryCaption
        {
            get
            {
                return ResourceManager.GetString("CreateDirectoryCaption", resourceCulture);
            }
        }

        public static string CreateDirectoryDialogTitle
        {
            get
            {
                return ResourceManager.GetString("CreateDirectoryDialogTitle", resourceCulture);
            }
        }

        public static string CreateFileButtonCaption
        {
            get
            {
                return ResourceManager.GetString("CreateFileButtonCaption", resourceCulture);
            }
        }

        public static string CutFileButtonCaption
        {
            get
            {
                return ResourceManager.GetString("CutFileButtonCaption", resourceCulture);
            }
        }

        public static string DefaultNewFilename
        {
            get
            {
                return ResourceManager.GetString("DefaultNewFilename", resourceCulture);
            }
        }

        public static string DeleteFileButtonCaption
        {
            get
            {
                return ResourceManager.GetString("DeleteFileButtonCaption", resourceCulture);
            }
        }

        public static string DeleteMulitpleObjectsFormatText
        {
            get
            {
                return ResourceManager.GetString("DeleteMulitpleObjectsFormatText", resourceCulture);
            }
        }

        public static string DeleteMultipleObjectsTitleText
        {
            get
            {
                return ResourceManager.GetString("DeleteMultipleObjectsTitleText", resourceCulture);
            }
        }

        public static string DontReplaceButtonDescription
        {
            get
            {
                return ResourceManager.GetString("DontReplaceButtonDescription", resourceCulture);
            }
        }

        public static string DontReplaceButtonFormatText
        {
            get
            {
                return ResourceManager.GetString("DontReplaceButtonFormatText", resourceCulture);
            }
        }

        public static string DownloadFileButtonCaption
        {
            get
            {
                return ResourceManager.GetString("DownloadFileButtonCaption", resourceCulture);
            }
        }

        public static string DownloadWaitDialogTitle
        {
            get
            {
                return ResourceManager.GetString("DownloadWaitDialogTitle", resourceCulture);
            }
        }

        public static string EditFileButtonCaption
        {
            get
            {
                return ResourceManager.GetString("EditFileButtonCaption", resourceCulture);
            }
        }

        public static string EditFileDialogTitle
        {
            get
            {
                return ResourceManager.GetString("EditFileDialogTitle", resourceCulture);
            }
        }

        public static string ErrorDialogMessageText
        {
            get
            {
                return ResourceManager.GetString("ErrorDialogMessageText", resourceCulture);
            }
        }

        public static string ErrorDialogTitleText
        {
            get
            {
                return ResourceManager.GetString("ErrorDialogTitleText", resourceCulture);
            }
        }

        public static string ErrorDuplicateFileNameText
        {
            get
            {
                return ResourceManager.GetString("ErrorDuplicateFileNameText", resourceCulture);
            }
        }

        public static string FatalErrorParsingTargetResponseError
        {
            get
            {
                return ResourceManager.GetString("FatalErrorParsingTargetResponseError", resourceCulture);
            }
        }

        public static string FileNameColumnTitle
        {
            get
            {
                return ResourceManager.GetString("FileNameColumnTitle", resourceCulture);
            }
        }

        public static string FileNameContainsBadCharsErrorMessageText
        {
            get
            {
                return ResourceManager.GetString("FileNameContainsBadCharsErrorMessageText", resourceCulture);
            }
        }

        public static string FileNameContainsNonAsciiCharactersErrorMessageText
        {
            get
            {
                return ResourceManager.GetString("FileNameContainsNonAsciiCharactersErrorMessageText", resourceCulture);
            }
        }

        public static string FileSizeColumnTitle
        {
            get
            {
                return ResourceManager.GetString("FileSizeColumnTitle", resourceCulture);
            }
        }

        public static string FileText
        {
            get
            {
                return ResourceManager.GetString("FileText", resourceCulture);
            }
        }

        public static string FolderText
        {
            get
            {
                return ResourceManager.GetString("FolderText", resourceCulture);
            }
        }

        public static string ModDateColumnTitle
        {
            get
            {
                return ResourceManager.GetString("ModDateColumnTitle", resourceCulture);
            }
        }

        public static string MoveFileDialogTitle
        {
            get
            {
                return ResourceManager.GetString("MoveFileDialogTitle", resourceCulture);
            }
        }

        public static string MoveText
        {
            get
            {
                return ResourceManager.GetString("MoveText", resourceCulture);
            }
        }

        public static string OKButtonText
        {
            get
            {
                return ResourceManager.GetString("OKButtonText", resourceCulture);
            }
        }

        public static string PageDescriptionText
        {
            get
            {
                return ResourceManager.GetString("PageDescriptionText", resourceCulture);
            }
        }

        public static string PageTitleText
        {
            get
            {
                return ResourceManager.GetString("PageTitleText", resourceCulture);
            }
        }

        public static string PasteFileButtonCaption
        {
            get
            {
                return ResourceManager.GetString("PasteFileButtonCaption", resourceCulture);
            }
        }

        public static string RenameFileButtonCaption
        {
            get
            {
                return ResourceManager.GetString("RenameFileButtonCaption", resourceCulture);
            }
        }

        public static string ReplaceButtonDescriptionFormatText
        {
            get
            {
                return ResourceManager.GetString("ReplaceButtonDescriptionFormatText", resourceCulture);
            }
        }

        public static string ReplaceButtonFormatText
        {
            get
            {
                return ResourceManager.GetString("ReplaceButtonFormatText", resourceCulture);
            }
        }

        public static string SaveChangesButtonCaption
        {
            get
            {
                return ResourceManager.GetString("SaveChangesButtonCaption", resourceCulture);
            }
        }

        public static string SkipButtonText
        {
            get
            {
                return ResourceManager.GetString("SkipButtonText", resourceCulture);
            }
        }

        public static string UploadErrorMessageText
        {
            get
            {
                return ResourceManager.GetString("UploadErrorMessageText", resourceCulture);
            }
        }

        public static string UploadFileButtonCaption
        {
            get
            {
                return ResourceManager.GetString("UploadFileButtonCaption", resourceCulture);
            }
        }

        public static string UploadWaitDialogTitle
        {
            get
            {
                return ResourceManager.GetString("UploadWaitDialogTitle", resourceCulture);
            }
        }
    }
}
