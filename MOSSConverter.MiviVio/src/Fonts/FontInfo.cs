/*
 * Answers questions about one font ID by calling the native font helpers on every property read.
 * Nothing is cached, so each read reflects the ID as stored. The face name is the only value that
 * goes through the owning document, which looks up the face ID in its face table.
 */
using System;
using ObtaNixNative = MOSSConverter.MiviVio.Native.ObtaNixNative;
using Native=MOSSConverter.MiviVio.Native;

namespace MOSSConverter.MiviVio.Fonts
{
    public class FontInfo
    {
        private UInt32 fid;
        private Documents.Document doc;

        /// <summary>
        /// The document is used only for the face lookup; the ID itself is passed unchanged to
        /// every native helper.
        /// </summary>
        internal FontInfo(Documents.Document doc, UInt32 fid)
        {
            this.doc = doc;
            this.fid = fid;
        }
        /// <summary>
        /// The size is returned as the native helper reports it, with no unit conversion.
        /// </summary>
        public double Size
        {
            get
            {
                return ObtaNixNative.GetFontSize(this.fid);
            }
        }
        public string Face
        {
            get
            {
                // Face IDs are a single byte; an ID with no entry in the document's table yields
                // null rather than throwing.
                byte faceId = ObtaNixNative.GetFontFaceID(this.fid);
                string dest;
                if (!doc.FontFaces.TryGetValue(faceId, out dest))
                {
                    dest = null;
                }
                return dest;
            }
        }
        public int ShadowOffset
        {
            get { return ObtaNixNative.GetFontSize(this.fid); }
        }
        public bool IsBold
        {
            get { return ObtaNixNative.IsFontBold(this.fid); }
        }
        public bool IsEffect
        {
            get { return ObtaNixNative.IsFontEffect(this.fid); }
        }
        public bool IsEmboss
        {
            get { return ObtaNixNative.IsFontEmboss(this.fid); }
        }
        public bool IsExtrude
        {
            get { return ObtaNixNative.IsFontExtrude(this.fid); }
        }
        public bool IsItalic
        {
            get { return ObtaNixNative.IsFontItalic(this.fid); }
        }
        public bool IsPlain
        {
            get { return ObtaNixNative.IsFontPlain(this.fid); }
        }
        public bool IsStrikeOut
        {
            get { return ObtaNixNative.IsFontStrikeOut(this.fid); }
        }
        public bool IsSubScript
        {
            get { return ObtaNixNative.IsFontSubScript(this.fid); }
        }
        public bool IsSuperScript
        {
            get { return ObtaNixNative.IsFontSuperScript(this.fid); }
        }
        public bool IsUnderline
        {
            get { return ObtaNixNative.IsFontUnderline(this.fid); }
        }
    }
}
