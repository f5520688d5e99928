using System;
using System.Runtime.InteropServices;
using System.IO;

using MOSSConverter.ConverterSchemas;
using MOSSConverter.MiviVio.Native;
using MOSSConverter.MiviVio.Documents;
using MOSSConverter.MiviVio.Files;

namespace MOSSConverter.MiviVio.Items 
{
	/// <summary>
	/// An Item that holds an object such as a file attachment
	/// </summary>
    public class ObjectItem : Item, ISavable
    {
        bool fFileObject;       // does object descriptor specify a file?
        FILEOBJECT fo;

                // full filename in BLOB (optional)
        string sFileName;

        internal ObjectItem(Document doc, ItemType wDataType, BLOCKID bidItem)
            : base(doc, wDataType, bidItem)
        {
            // The value block stays locked only while it is being parsed; the finally block always
            // unlocks it, even when a read throws.
            IntPtr ptr = ObtaNixNative.LockItemValueBlock(bidValue, 0);
            try
            {
                OBJECT_DESCRIPTOR od = (OBJECT_DESCRIPTOR)Marshal.PtrToStructure(ptr, typeof(OBJECT_DESCRIPTOR));
                if (od.ObjectType == ObjectType.File)
                {
                    // object is a file - object value descriptor is filled
                    fo = (FILEOBJECT)Marshal.PtrToStructure(ptr, typeof(FILEOBJECT));

                    ushort wRet = ObtaNixNative.GetItemOffsetString(bidValue, (uint)Marshal.SizeOf(fo), fo.FileNameLength, out sFileName);
                    ObtaNixException.ThrowExceptionIfError(wRet);
                    fFileObject = true;
                }
                else
                {
                    // some other type of object - file object descriptor is not filled
                    fo.Header = od;

                    sFileName = null;
                    fFileObject = false;
                }
            }
            finally
            {
                ObtaNixNative.UnlockItemValueBlock(bidValue);
            }
        }

        protected override object GetValue()
        {
            // The object has no scalar value; its content is reached through SaveTo.
            return null;
        }

        protected override object[] GetValues()
        {
            return GetValueValues();
        }

        public FileCategory Category
        {
            get
            {
                if (!fFileObject)
                {
                    return FileCategory.Unknown;
                }

                // Page or extended byte-array hosts count as embedded objects; every other file
                // host type is treated as an attachment.
                if ((fo.HostType == ObjectHostType.ByteArrayExt) || (fo.HostType == ObjectHostType.ByteArrayPage))
                {
                    // object
                    return FileCategory.Object;
                }
                else
                {
                    // assume that all other file objects are attachments
                    return FileCategory.Attachment;
                }
            }
        }

        public string OriginalFileName
        {
            get
            {
                // sFileName is null for non-file objects and is passed on unchanged.
                return Document.GetOriginalFileName(sFileName);
            }
        }

        public string UniqueFileName
        {
            get
            {
                return Document.GetUniqueFileName(sFileName);
            }
        }

        public virtual void SaveTo(string sPath)
        {
            if (!fFileObject)
            {
                // Only file objects can be written to disk.
                throw new NotSupportedException();
            }

            // Extended byte-array objects are extracted by file name from the document, and the
            // rest by item block.
            if (fo.HostType == ObjectHostType.ByteArrayExt)
            {
                // saving OLE object stored in Notes page
                // need to be able to locate OLE storage and save it to a file
                ushort wRet = ObtaNixNative.ExtractItemOleObjectValue(Document.Handle, sFileName, sPath);
                ObtaNixException.ThrowExceptionIfError(wRet);
            }
            else
            {
                // saving object or attachment (ByteArrayPage)
                ushort wRet = ObtaNixNative.ExtractItemObjectValue(Document.Handle, bidItem, sPath);
                ObtaNixException.ThrowExceptionIfError(wRet);
            }
        }
    }
}
