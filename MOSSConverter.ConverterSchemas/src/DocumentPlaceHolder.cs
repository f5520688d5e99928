using System;
using System.Text;
using System.Text.RegularExpressions;

namespace MOSSConverter.ConverterSchemas
{
    /// <summary>
    /// Placeholders that the export writes into rich-text HTML for attachments, images, Notes links
    /// and icons, and their replacement with URLs once the target is known.
    /// A placeholder is "mossconverter-placeholder:" + kind + ":" + argument, the argument being
    /// escaped to letters, digits, ".", "_", "-" and %XX (UTF-8), so that HTML attribute and URL
    /// encoding leave it unchanged.
    /// </summary>
    public class DocumentPlaceHolder
    {
        public delegate string EscapeAttachmentNameDelegate(string name);

        public enum ResourceId
        {
            DocumentIcon,
            ViewIcon,
            DatabaseIcon,
            BookmarkIcon
        }

        private const string Prefix = "mossconverter-placeholder:";
        private static readonly Regex rxPlaceHolder = new Regex(Prefix + @"(attachment|image|link|resource):([A-Za-z0-9._%-]*)");
        private static readonly Regex rxLinkHref = new Regex(@"\s+href=""" + Prefix + @"link:[A-Za-z0-9._%-]*""");
        private const string NoNote = "00000000000000000000000000000000";

        /// <summary>{0}: the attachment's file name (after EscapeAttachmentName).</summary>
        public string AttachmentUrlFormat = string.Empty;
        /// <summary>{0}: the image's file name (after EscapeAttachmentName).</summary>
        public string ImageUrlFormat = string.Empty;
        /// <summary>{0}: the icon's file name, the ResourceId name + ".gif".</summary>
        public string ResorceUrlFormat = "/_layouts/images/{0}";
        /// <summary>
        /// The search formats take the '/'-separated parts of the Notes link
        /// (Notes://server/replica/view/note): {2} server, {3} replica ID, {4} view UNID, {5} note UNID.
        /// Item: links to a note; list: links to a view or database.
        /// </summary>
        public string SearchItemUrlFormat = string.Empty;
        public string SearchListUrlFormat = string.Empty;
        public LinkSettingType LinkSetting;
        public EscapeAttachmentNameDelegate EscapeAttachmentName;

        public static string MakeAttachmentUrlString(string uniqueFileName)
        {
            return Make("attachment", uniqueFileName);
        }

        public static string MakeImageUrlString(string uniqueFileName)
        {
            return Make("image", uniqueFileName);
        }

        public static string MakeLinkUrlString(string notesLink)
        {
            return Make("link", notesLink);
        }

        public static string MakeResourceUrlString(ResourceId id)
        {
            return Make("resource", id.ToString() + ".gif");
        }

        private static string Make(string kind, string arg)
        {
            StringBuilder sb = new StringBuilder(Prefix + kind + ":");
            foreach (byte b in Encoding.UTF8.GetBytes(arg ?? string.Empty))
            {
                if (char.IsLetterOrDigit((char)b) && b < 0x80 || b == '.' || b == '_' || b == '-')
                    sb.Append((char)b);
                else
                    sb.AppendFormat("%{0:X2}", b);
            }
            return sb.ToString();
        }

        /// <summary>
        /// Turns every placeholder in the HTML into its URL. With LinkSetting Disabled, a link
        /// placeholder gives no link: an href holding one is dropped, leaving the anchor without href.
        /// </summary>
        public string Replace(string html)
        {
            if (LinkSetting == LinkSettingType.Disabled)
            {
                html = rxLinkHref.Replace(html, string.Empty);
            }
            return rxPlaceHolder.Replace(html, delegate(Match m)
            {
                string arg = Uri.UnescapeDataString(m.Groups[2].Value);
                string url;
                switch (m.Groups[1].Value)
                {
                    case "attachment":
                        url = string.Format(AttachmentUrlFormat, Escape(arg));
                        break;
                    case "image":
                        url = string.Format(ImageUrlFormat, Escape(arg));
                        break;
                    case "resource":
                        url = string.Format(ResorceUrlFormat, arg);
                        break;
                    default:
                        url = LinkUrl(arg);
                        break;
                }
                return url.Replace("&", "&amp;").Replace("\"", "&quot;");
            });
        }

        private string Escape(string name)
        {
            return EscapeAttachmentName == null ? name : EscapeAttachmentName(name);
        }

        private string LinkUrl(string notesLink)
        {
            switch (LinkSetting)
            {
                case LinkSettingType.Direct:
                    return notesLink;
                case LinkSettingType.Search:
                case LinkSettingType.SPS:
                    string[] parts = notesLink.Split('/');
                    Array.Resize(ref parts, Math.Max(parts.Length, 6));
                    return string.Format(parts[5] != null && parts[5] != NoNote ? SearchItemUrlFormat : SearchListUrlFormat, parts);
                default:
                    return string.Empty;
            }
        }
    }
}
