/*
 * Renders a composite item's list of CD records as one HTML string, and lists the image and
 * attachment files and paragraph definitions those records hold. GetValue walks the records in
 * order and sends each one to a per-type converter that writes through a shared HtmlTextWriter.
 * The converters share state across records: a pending-paragraph flag with the current paragraph
 * definition, a count of open hotspot elements, a stack of table-cell left margins and a flag that
 * skips a bitmap following a metafile. Because of this state, the output depends on record order:
 * a graphic record opens an img tag that the following image header closes, and hotspot begin and
 * end records bracket the text between them. Files and PabDefinitions are built lazily by scanning
 * the same records.
 */
using System;
using System.IO;
using System.Text;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using System.Drawing;
using MOSSConverter.ConverterSchemas;
using MOSSConverter.MiviVio.Native;
using MOSSConverter.MiviVio.Documents;
using MOSSConverter.MiviVio.Files;
using MOSSConverter.MiviVio.Fonts;
using MOSSConverter.MiviVio.Items;
using MOSSConverter.MiviVio.CDRecords;
using System.Web.UI;
using System.Collections;
using System.Web.UI.WebControls;

namespace MOSSConverter.MiviVio.Items
{
    /// <summary>
    /// An item whose value is rich text held as CD records; it exposes an HTML rendering as its
    /// value and the savable files found among its records.
    /// </summary>
    public class CompositeItem : Item, IHasSavables
    {
        /// <summary>
        /// Starts out as the item itself (set in the constructor), but internal code can replace
        /// it.
        /// </summary>
        internal CompositeItem RootItem { get { return itemRoot; } set { itemRoot = value; } }
        /// <summary>
        /// Turns System.Drawing colors into CSS color strings for backgrounds, borders and text.
        /// </summary>
        readonly WebColorConverter wcc = new WebColorConverter();
        /// <summary>
        /// Lower-case URI schemes that may become links; Uri.Scheme is compared against these, and
        /// it is lower-cased by Uri.
        /// </summary>
        readonly List<string> lstSupportedScheme = new List<string>(new string[] { "http", "https", "ftp", "file", "mailto", "notes", "news", "nntp", "finger", "gopher" });
        /// <summary>
        /// Absolute left margin, in points, from which paragraph margins are measured; inside a
        /// table cell it becomes that cell's left margin.
        /// </summary>
        private double dblCurrentLeftMargin = 72.0;
        /// <summary>
        /// Holds the enclosing margin for each open table cell, so closing a cell restores the
        /// margin of the table or cell around it.
        /// </summary>
        private Stack<double> stkLeftMargin = new Stack<double>();

        internal CompositeItem(Document doc, ItemType wDataType, BLOCKID bidItem)
            : base(doc, wDataType, bidItem)
        {
            this.itemRoot = this;
        }

        /// <summary>
        /// Runs every record through CDRecordToHtml into a UTF-16 memory buffer, then decodes that
        /// buffer into the returned string.
        /// </summary>
        protected override object GetValue()
        {
            Encoding en = Encoding.Unicode;

            using (MemoryStream msValue = new MemoryStream())
            {
                using (StreamWriter swValue = new StreamWriter(msValue, en))
                {
                    using (HtmlTextWriter htw = new HtmlTextWriter(swValue))
                    {
                        foreach (CDRecord cdr in CDRecords)
                        {
                            CDRecordToHtml(htw, cdr);
                        }
                        htw.Flush();
                        swValue.Flush();
                        // GetBuffer returns the underlying array, which can be longer than the
                        // data written, so the decode below is bounded by msValue.Length.
                        byte[] contents = msValue.GetBuffer();
                        // Skips the first 2 bytes because the Encoding.Unicode StreamWriter writes
                        // a 2-byte byte-order mark before the text; for example, 10 bytes in the
                        // stream yield 4 characters.
                        string sValue = en.GetString(contents, 2, (int)msValue.Length - 2);
                        return (sValue);
                    }
                }

            }
        }

        protected override object[] GetValues()
        {
            return (GetValueValues());
        }

        /// <summary>
        /// Parsed lazily on first access and then cached, so every later render and scan sees the
        /// same list instance.
        /// </summary>
        internal CDRecordList CDRecords
        {
            get
            {
                if (cdrs == null)
                {
                    cdrs = new CDRecordList(this);
                }
                return (cdrs);
            }
        }

        /// <summary>
        /// Dispatches on record type. Variant record types that share a layout go to the same
        /// converter. Table, font, color and other definition or segment records produce no output.
        /// Any type not listed is written as an HTML comment naming the type.
        /// </summary>
        void CDRecordToHtml(HtmlTextWriter writer, CDRecord cdr)
        {
            switch (cdr.Type)
            {
                case CDRecordType.CD_TEXT:
                case CDRecordType.CD_TEXTEFFECT:
                case CDRecordType.CD_BIDI_TEXT:
                case CDRecordType.CD_BIDI_TEXTEFFECT:
                    CDTextToHtml(writer, (CDText)cdr);
                    break;
                case CDRecordType.CD_PABREFERENCE:
                    CDPabReferenceToHtml(writer, (CDPabReference)cdr);
                    break;
                case CDRecordType.CD_PARAGRAPH:
                    CDParagraphToHtml(writer, cdr);
                    break;
                case CDRecordType.CD_GRAPHIC:
                    CDGraphicToHtml(writer, (CDGraphic)cdr);
                    break;
                case CDRecordType.CD_IMAGEHEADER:
                case CDRecordType.CD_WINMETAHEADER:
                case CDRecordType.CD_BITMAPHEADER:
                    CDImageHeaderToHtml(writer, (ISavable)cdr);
                    break;
                case CDRecordType.CD_TABLEBEGIN:
                case CDRecordType.CD_NESTEDTABLEBEGIN:
                    CDTableBeginToHtml(writer, (CDTableBegin)cdr);
                    break;
                case CDRecordType.CD_TABLECELL:
                case CDRecordType.CD_NESTEDTABLECELL:
                    CDTableCellToHtml(writer, (CDTableCell)cdr);
                    break;
                case CDRecordType.CD_TABLEEND:
                case CDRecordType.CD_NESTEDTABLEEND:
                    CDTableEndToHtml(writer, (CDTableEnd)cdr);
                    break;
                case CDRecordType.CD_BAR:
                    CDBarToHtml(writer, (CDBar)cdr);
                    break;
                case CDRecordType.CD_HOTSPOTBEGIN:
                case CDRecordType.CD_V4HOTSPOTBEGIN:
                case CDRecordType.CD_V5HOTSPOTBEGIN:
                // A V6 continuation record is treated as another hotspot start and increments the
                // open-hotspot count like the others.
                case CDRecordType.CD_V6HOTSPOTBEGIN_CONTINUATION:
                    CDHotSpotBeginToHtml(writer, (CDHotSpotBegin)cdr);
                    break;
                    
                case CDRecordType.CD_HOTSPOTEND:
                case CDRecordType.CD_V4HOTSPOTEND:
                case CDRecordType.CD_V5HOTSPOTEND:
                    CDHotSpotEndToHtml(writer, cdr);
                    break;
                case CDRecordType.CD_LINK2:
                    CDLink2ToHtml(writer, (CDLink2)cdr);
                    break;
                case CDRecordType.CD_BUTTON:
                    CDButtonToHtml(writer, (CDButton)cdr);
                    break;
                case CDRecordType.CD_HORIZONTALRULE:
                    CDHRuleToHtml(writer, (CDHRule)cdr);
                    break;

                case CDRecordType.CD_COLORTABLE:
                case CDRecordType.CD_PATTERNTABLE:
                case CDRecordType.CD_WINMETASEG:
                case CDRecordType.CD_BITMAPSEGMENT:
                case CDRecordType.CD_IMAGESEGMENT:
                case CDRecordType.CD_BEGIN:
                case CDRecordType.CD_END:
                case CDRecordType.CD_FONTTABLE:
                case CDRecordType.CD_PABDEFINITION:
                    break;

                default:
                    writer.Write("<!-- {0} -->", cdr.Type);
                    break;
            }
        }

        /// <summary>
        /// Opens the table element; rows and cells are opened and closed by the cell and end
        /// records that follow.
        /// </summary>
        void CDTableBeginToHtml(HtmlTextWriter writer, CDTableBegin cdr)
        {
            writer.AddAttribute(HtmlTextWriterAttribute.Bordercolor, "black");
            writer.AddAttribute(HtmlTextWriterAttribute.Cellspacing, "0");
            writer.RenderBeginTag(HtmlTextWriterTag.Table);
        }

        /// <summary>
        /// Each cell record first closes the previous cell, unless it is the very first cell, and
        /// restores the margin that cell had pushed. A first-column cell that is not in the first
        /// row also closes the previous row before opening a new tr.
        /// </summary>
        void CDTableCellToHtml(HtmlTextWriter writer, CDTableCell cdr)
        {
            if (cdr.IsFirstColumn == false || cdr.IsFirstRow == false)
            {
                writer.RenderEndTag();
                PopAbsoluteLeftMargin();
            }
            if (cdr.IsFirstColumn)
            {
                if (cdr.IsFirstRow == false)
                {
                    writer.RenderEndTag();
                }
                writer.RenderBeginTag(HtmlTextWriterTag.Tr);
            }
            // Style and attribute calls here only queue values; RenderBeginTag for the td below
            // applies them, so they must come before it.
            if ((cdr.Flags & CDTableCell.FlagEnum.USE_BKGCOLOR) != 0)
            {
                string sBackgroundColor = wcc.ConvertToString(cdr.BackgroundColor);
                writer.AddStyleAttribute(HtmlTextWriterStyle.BackgroundColor, sBackgroundColor);
            }
            switch (cdr.Valign)
            {
                case CDTableCell.ValignEnum.Bottom:
                    writer.AddAttribute(HtmlTextWriterAttribute.Valign, "bottom");
                    break;
                case CDTableCell.ValignEnum.Top:
                    writer.AddAttribute(HtmlTextWriterAttribute.Valign, "top");
                    break;
                case CDTableCell.ValignEnum.Center:
                    break;
            }
            writer.AddStyleAttribute(HtmlTextWriterStyle.BorderStyle, "solid");
            // Top borders are drawn only on the first row and left borders only on the first
            // column, so adjacent cells do not double the shared edge. Example: a second-row,
            // first-column cell with all widths 1 gets "0px 1px 1px 1px".
            int iBorderTopWidth = cdr.IsFirstRow ? cdr.BorderTopWidth : 0;
            int iBorderRightWidth = cdr.BorderRightWidth;
            int iBorderBottomWidth = cdr.BorderBottomWidth;
            int iBorderLeftWidth = cdr.IsFirstColumn ? cdr.BorderLeftWidth : 0;
            string sBorderWidth = string.Format("{0}px {1}px {2}px {3}px", iBorderTopWidth, iBorderRightWidth, iBorderBottomWidth, iBorderLeftWidth);
            writer.AddStyleAttribute(HtmlTextWriterStyle.BorderWidth, sBorderWidth);
            // Cell content paragraphs measure their margins from the cell's own left margin until
            // the next cell or table end pops it.
            PushAbsoluteLeftMargin(cdr.LeftMargin);
            writer.RenderBeginTag(HtmlTextWriterTag.Td);
        }

        /// <summary>
        /// Closes, in order, the last open td (restoring its margin), then its tr, then the table.
        /// This assumes at least one cell record came before it.
        /// </summary>
        void CDTableEndToHtml(HtmlTextWriter writer, CDTableEnd cdr)
        {
            writer.RenderEndTag();
            PopAbsoluteLeftMargin();
            writer.RenderEndTag();
            writer.RenderEndTag();
        }

        /// <summary>
        /// Builds the CSS font shorthand in the order style, weight, size, family. Example: italic,
        /// bold, size 10 and face Arial give "italic bold 10pt 'Arial'". Queued styles apply to the
        /// next begun tag.
        /// </summary>
        void AddFontInfoAttributes(HtmlTextWriter writer, Fonts.FontInfo fi)
        {
            string sFont = string.Empty;
            if (fi.IsItalic)
            {
                sFont += "italic ";
            }
            if (fi.IsBold)
            {
                sFont += "bold ";
            }
            sFont += string.Format("{0}pt ", fi.Size);
            if (fi.Face != null)
            {
                sFont += string.Format("'{0}' ", fi.Face);
            }
            sFont = sFont.Trim();
            if (sFont.Length > 0)
            {
                writer.AddStyleAttribute("font", sFont);
            }
            string sTextDecoration = string.Empty;
            if (fi.IsUnderline)
            {
                sTextDecoration += "underline ";
            }
            if (fi.IsStrikeOut)
            {
                sTextDecoration += "line-through ";
            }
            sTextDecoration = sTextDecoration.Trim();
            if (sTextDecoration.Length > 0)
            {
                writer.AddStyleAttribute("text-decoration", sTextDecoration);
            }
            // Superscript takes precedence when both flags are set; either one also halves the
            // font size.
            if (fi.IsSuperScript)
            {
                writer.AddStyleAttribute("vertical-align", "super");
                writer.AddStyleAttribute("font-size", "50%");
            }
            else if (fi.IsSubScript)
            {
                writer.AddStyleAttribute("vertical-align", "sub");
                writer.AddStyleAttribute("font-size", "50%");
            }
        }

        void AddFontColorAttributes(HtmlTextWriter writer, System.Drawing.Color col)
        {
            writer.AddStyleAttribute("color", wcc.ConvertToString(col));
        }

        /// <summary>
        /// Turns tabs into spaces and non-breaking spaces into plain spaces, then HTML-encodes.
        /// CRLF and spaces are replaced only after encoding, so the inserted &lt;br&gt; and
        /// &amp;nbsp; are not escaped.
        /// </summary>
        void WriteText(HtmlTextWriter writer, string sText)
        {
            if (sText.Length > 0)
            {
                sText = sText.Replace("\t", "        ");
                sText = sText.Replace("\xA0", " ");
                sText = System.Web.HttpUtility.HtmlEncode(sText);
                sText = sText.Replace("\r\n", "<br>");
                sText = sText.Replace(" ", "&nbsp;");
                writer.Write(sText);
            }
            else
            {
                // Empty text still emits content: the character reference &#65279;.
                writer.Write("&#65279;");
            }
        }

        /// <summary>
        /// Like WriteText, but it also turns URLs into anchors. This runs after encoding and before
        /// the space replacement.
        /// </summary>
        void WriteUrlToLink(HtmlTextWriter writer, string sText)
        {
            if (sText.Length > 0)
            {
                // A tab becomes eight spaces, and each space then becomes &nbsp;, so the
                // indentation survives HTML whitespace collapsing.
                sText = sText.Replace("\t", "        ");
                sText = sText.Replace("\xA0", " ");
                sText = System.Web.HttpUtility.HtmlEncode(sText);
                sText = MakeUrlLink(sText);
                sText = sText.Replace("\r\n", "<br>");
                sText = sText.Replace(" ", "&nbsp;");
                sText = sText.Replace("<a&nbsp;href=", "<a href=");
                writer.Write(sText);
            }
            else
            {
                writer.Write("&#65279;");
            }
        }

        /// <summary>
        /// A pending paragraph break from a CD_PARAGRAPH record is written just before the first
        /// text that follows it, using the most recent paragraph definition.
        /// </summary>
        void CDTextToHtml(HtmlTextWriter writer, CDText cdr)
        {
            if (fParagraphRequired)
            {
                WriteParagraph(writer, cdrCurrentPabDefinition);
                fParagraphRequired = false;
            }
            AddFontInfoAttributes(writer, cdr.FontInfo);
            AddFontColorAttributes(writer, cdr.FontColor);
            writer.RenderBeginTag(HtmlTextWriterTag.Span);
            // Inside an open hotspot element, text is written without URL detection, so no anchor
            // is placed inside the hotspot's a or button element.
            if (iInHotSpot > 0)
            {
                WriteText(writer, cdr.Text);
            }
            else
            {
                WriteUrlToLink(writer, cdr.Text);
            }
            writer.RenderEndTag();
        }

        /// <summary>
        /// The regex is built once on first use and reused. Each match is vetted by
        /// MakeUrlLinkMatchEvaluator rather than replaced blindly.
        /// </summary>
        string MakeUrlLink(string sText)
        {
            if (rgxUrlToLink == null)
            {
                const RegexOptions options = RegexOptions.IgnoreCase | RegexOptions.Compiled | RegexOptions.ECMAScript | RegexOptions.CultureInvariant;
                rgxUrlToLink = new Regex(URL_TO_LINK_PATTERN, options);
            }
            sText = rgxUrlToLink.Replace(sText, MakeUrlLinkMatchEvaluator);
            return (sText);
        }

        /// <summary>
        /// A scheme-like token, a colon, then a run of characters that excludes space, double
        /// quote, less-than and greater-than. The run stops at the first space or markup character
        /// in the already-encoded text.
        /// </summary>
        const string URL_TO_LINK_PATTERN = @"([A-Z0-9+.-]+:[!#-;=\?-Z_~]+)";
        const string URL_TO_LINK_REPLACE = @"<a href=""$1"">$1</a>";

        Regex rgxUrlToLink;

        /// <summary>
        /// Links a match only when it parses as an absolute URI with a listed scheme; anything else
        /// is returned unchanged. Example: "12:30" does not parse as an absolute URI because a
        /// scheme must start with a letter, and "abc:def" has an unlisted scheme.
        /// </summary>
        string MakeUrlLinkMatchEvaluator(Match m)
        {
            string sText = m.Value;
            Uri uri;
            if (Uri.TryCreate(sText, UriKind.RelativeOrAbsolute, out uri))
            {
                if (uri.IsAbsoluteUri && lstSupportedScheme.Contains(uri.Scheme))
                {
                    sText = string.Format(@"<a href=""{0}"">{0}</a>", sText);
                }
            }
            return (sText);
        }

        /// <summary>
        /// Renders a section-title bar as a div. Border style maps to a bottom border of 1 to 3 px,
        /// a double line, or a 1/2 px shadow box; unknown styles get a full 1px border.
        /// </summary>
        void CDBarToHtml(HtmlTextWriter writer, CDBar cdr)
        {
            switch (cdr.Border)
            {
                case CDBar.BorderEnum.SINGLE:
                    writer.AddStyleAttribute("border-bottom", "solid 1px");
                    break;
                case CDBar.BorderEnum.DOUBLE:
                    writer.AddStyleAttribute("border-bottom", "solid 2px");
                    break;
                case CDBar.BorderEnum.TRIPLE:
                    writer.AddStyleAttribute("border-bottom", "solid 3px");
                    break;
                case CDBar.BorderEnum.TWOLINE:
                    writer.AddStyleAttribute("border-bottom", "double 3px");
                    break;
                case CDBar.BorderEnum.SHADOW:
                    writer.AddStyleAttribute("border-style", "solid");
                    writer.AddStyleAttribute("border-width", "1px 2px 2px 1px");
                    break;
                case CDBar.BorderEnum.NONE:
                    break;
                default:
                    writer.AddStyleAttribute("border", "solid 1px");
                    break;
            }
            // A border color is only useful when some border was set, so NONE skips it.
            if (cdr.Border != CDBar.BorderEnum.NONE)
            {
                writer.AddStyleAttribute("border-color", wcc.ConvertToString(cdr.BorderColor));
            }
            AddFontInfoAttributes(writer, cdr.FontInfo);
            AddFontColorAttributes(writer, cdr.FontColor);
            writer.RenderBeginTag(HtmlTextWriterTag.Div);
            // Formula bars get a fixed Japanese label prefix before the text.
            if ((cdr.Flags & CDBar.FlagEnum.ISFORMULA) != 0)
            {
                writer.Write("式：");
            }
            WriteText(writer, cdr.Text);
            writer.RenderEndTag();
        }

        /// <summary>
        /// A paragraph reference both switches the current definition and starts a paragraph
        /// immediately, clearing any pending break so CDTextToHtml does not start a second one.
        /// </summary>
        void CDPabReferenceToHtml(HtmlTextWriter writer, CDPabReference cdr)
        {
            cdrCurrentPabDefinition = cdr.GetPabDefinition();
            WriteParagraph(writer, cdrCurrentPabDefinition);
            fParagraphRequired = false;
        }

        /// <summary>
        /// Only marks a break as pending; the p tag is written lazily by the next text record, so
        /// consecutive breaks with no text between them produce no paragraph.
        /// </summary>
        void CDParagraphToHtml(HtmlTextWriter writer, CDRecord cdr)
        {
            fParagraphRequired = true;
        }

        /// <summary>
        /// Writes an opening p tag directly rather than through RenderBeginTag, so the tag is not
        /// on the writer's tag stack and no RenderEndTag closes it. A null definition yields a bare
        /// tag.
        /// </summary>
        void WriteParagraph(HtmlTextWriter writer, CDPabDefinition cdr)
        {
            writer.WriteBeginTag("p");
            if (cdr != null)
            {
                writer.Write(" style=");
                writer.Write('"');
                switch (cdr.Justify)
                {
                    case CDPabDefinition.JustifyEnum.LEFT:
                        writer.WriteStyleAttribute("text-align", "left");
                        break;
                    case CDPabDefinition.JustifyEnum.CENTER:
                        writer.WriteStyleAttribute("text-align", "center");
                        break;
                    case CDPabDefinition.JustifyEnum.RIGHT:
                        writer.WriteStyleAttribute("text-align", "right");
                        break;
                    case CDPabDefinition.JustifyEnum.BLOCK:
                        writer.WriteStyleAttribute("text-align", "justify");
                        break;
                }
                double dblTopMargin = cdr.TopMargin;
                double dblBottomMargin = cdr.BottomMargin;
                double dblLeftMargin = GetRelativeLeftMargin(cdr.LeftMargin);
                // The top and bottom margins are emitted as em and the left margin as points
                // relative to the current cell. Example: a top margin of 0.5, a bottom margin of 1
                // and a relative left margin of 36 give "0.5em 0pt 1em 36pt".
                string sMargin = string.Format("{0}em 0pt {1}em {2}pt", dblTopMargin, dblBottomMargin, dblLeftMargin);
                writer.WriteStyleAttribute("margin", sMargin);
                double dblLineSpacing = cdr.LineSpacing;
                // The line spacing value is added to 1 to form the line height; for example, 0.5
                // gives "1.5em".
                string sLineHeight = string.Format("{0}em", dblLineSpacing + 1);
                writer.WriteStyleAttribute("line-height", sLineHeight);
                writer.Write('"');
            }
            writer.Write('>');
        }

        /// <summary>
        /// Every branch except the fallback opens an element and increments iInHotSpot, which the
        /// next hotspot end record uses to close them.
        /// </summary>
        void CDHotSpotBeginToHtml(HtmlTextWriter writer, CDHotSpotBegin cdr)
        {
            switch (cdr.HotSpotType)
            {
                case CDHotSpotBegin.TypeEnum.FILE:
                    CDHotSpotBeginToHtmlFile(writer, cdr);
                    break;
                case CDHotSpotBegin.TypeEnum.POPUP:
                case CDHotSpotBegin.TypeEnum.HOTREGION:
                case CDHotSpotBegin.TypeEnum.MOUSEOVER:
                    CDHotSpotBeginToHtmlPopup(writer, cdr);
                    break;
                case CDHotSpotBegin.TypeEnum.BUTTON:
                    CDHotSpotBeginToHtmlButton(writer, cdr);
                    break;
                case CDHotSpotBegin.TypeEnum.HOTLINK:
                    CDHotSpotBeginToHtmlLink(writer, cdr);
                    break;
                default:
                    CDHotSpotBeginToHtmlOther(writer, cdr);
                    break;
            }
        }

        /// <summary>
        /// Links to the attachment named by the first text entry, mapped through the document's
        /// unique file name. When there is no text, the anchor is still opened, without an href.
        /// </summary>
        void CDHotSpotBeginToHtmlFile(HtmlTextWriter writer, CDHotSpotBegin cdr)
        {
            if (cdr.Texts.Length > 0)
            {
                string sFileName = Document.GetUniqueFileName(cdr.Texts[0]);
                string sHref = DocumentPlaceHolder.MakeAttachmentUrlString(sFileName);
                writer.AddAttribute(HtmlTextWriterAttribute.Href, sHref);
            }
            writer.RenderBeginTag(HtmlTextWriterTag.A);
            ++iInHotSpot;
        }

        void CDHotSpotBeginToHtmlLink(HtmlTextWriter writer, CDHotSpotBegin cdr)
        {
            // With the INOTES flag, the URL is the first text entry stripped of trailing CR/LF,
            // and it is kept only if it is absolute with a listed scheme. Otherwise the anchor has
            // no href.
            if ((cdr.Flags & CDHotSpotBegin.FlagEnum.INOTES) != 0)
            {
                if (cdr.Texts.Length > 0)
                {
                    string href = cdr.Texts[0].TrimEnd('\r', '\n');
                    if (IsSupportedSchemeUrl(href))
                    {
                        writer.AddAttribute(HtmlTextWriterAttribute.Href, href);
                    }
                }
            }
            else
            {
                // Without the flag, the link target comes from the first CD_LINK2 record between
                // this record and the hotspot end; CDLink2ToHtml then skips that record because
                // iInHotSpot is positive.
                int i = CDRecords.IndexOf(cdr) + 1;
                CDRecord nextCdr = CDRecords[i];
                while (nextCdr.Type != CDRecordType.CD_HOTSPOTEND
                    && nextCdr.Type != CDRecordType.CD_V4HOTSPOTEND
                    && nextCdr.Type != CDRecordType.CD_V5HOTSPOTEND)
                {
                    if (nextCdr.Type == CDRecordType.CD_LINK2)
                    {
                        string href = DocumentPlaceHolder.MakeLinkUrlString(((CDLink2)nextCdr).NotesLink);
                        writer.AddAttribute(HtmlTextWriterAttribute.Href, href);
                        break;
                    }
                    ++i;
                    nextCdr = CDRecords[i];
                }
            }
            // Queued before RenderBeginTag so the green border lands on this anchor.
            if ((cdr.Flags & CDHotSpotBegin.FlagEnum.NOBORDER) == 0)
            {
                writer.AddStyleAttribute("border", "solid 1px #008000");
            }
            writer.RenderBeginTag(HtmlTextWriterTag.A);
            ++iInHotSpot;
        }

        /// <summary>
        /// Requires an absolute URI; relative strings fail TryCreate with UriKind.Absolute.
        /// </summary>
        private bool IsSupportedSchemeUrl(string sUrl)
        {
            Uri uri;
            return Uri.TryCreate(sUrl, UriKind.Absolute, out uri) && lstSupportedScheme.Contains(uri.Scheme);
        }

        /// <summary>
        /// Popups, hot regions and mouse-over hotspots become an anchor whose title carries the
        /// first text entry. A fixed label for the first matching flag is prefixed, checked in the
        /// order formula, action, script, then extended action.
        /// </summary>
        void CDHotSpotBeginToHtmlPopup(HtmlTextWriter writer, CDHotSpotBegin cdr)
        {
            string alt = (cdr.Texts.Length > 0) ? cdr.Texts[0] : string.Empty;
            if ((cdr.Flags & CDHotSpotBegin.FlagEnum.FORMULA) != 0)
            {
                alt = "式：" + alt;
            }
            else if ((cdr.Flags & CDHotSpotBegin.FlagEnum.ACTION) != 0)
            {
                alt = "アクション：" + alt;
            }
            else if ((cdr.Flags & CDHotSpotBegin.FlagEnum.SCRIPT) != 0)
            {
                alt = "スクリプト：" + alt;
            }
            else if ((cdr.Flags & CDHotSpotBegin.FlagEnum.EXTACTION) != 0)
            {
                alt = "拡張アクション：" + alt;
            }
            alt = alt.TrimEnd('\r', '\n');
            writer.AddAttribute(HtmlTextWriterAttribute.Title, alt);
            if ((cdr.Flags & CDHotSpotBegin.FlagEnum.NOBORDER) == 0)
            {
                writer.AddStyleAttribute("border", "solid 1px #008000");
            }
            if ((cdr.Flags & CDHotSpotBegin.FlagEnum.HIGHLIGHT) != 0)
            {
                writer.AddStyleAttribute(HtmlTextWriterStyle.BackgroundColor, "#FFFFA0");
            }
            writer.RenderBeginTag(HtmlTextWriterTag.A);
            ++iInHotSpot;
            // Computed hotspots show a fixed placeholder text in the font and color of the next
            // record when that record is text. The placeholder goes through WriteText, so its
            // angle brackets are encoded.
            if ((cdr.Flags & CDHotSpotBegin.FlagEnum.COMPUTED) != 0)
            {
                CDRecord cdrValue = CDRecords[CDRecords.IndexOf(cdr) + 1];
                if (cdrValue is CDText)
                {
                    AddFontInfoAttributes(writer, ((CDText)cdrValue).FontInfo);
                    AddFontColorAttributes(writer, ((CDText)cdrValue).FontColor);
                }
                writer.RenderBeginTag(HtmlTextWriterTag.Span);
                WriteText(writer, "<計算結果の値>");
                writer.RenderEndTag();
            }
        }

        /// <summary>
        /// Renders a button hotspot as a plain button carrying the same titled text as a popup; it
        /// stays open until the hotspot end record.
        /// </summary>
        void CDHotSpotBeginToHtmlButton(HtmlTextWriter writer, CDHotSpotBegin cdr)
        {
            string alt = (cdr.Texts.Length > 0) ? cdr.Texts[0] : string.Empty;
            if ((cdr.Flags & CDHotSpotBegin.FlagEnum.FORMULA) != 0)
            {
                alt = "式：" + alt;
            }
            else if ((cdr.Flags & CDHotSpotBegin.FlagEnum.ACTION) != 0)
            {
                alt = "アクション：" + alt;
            }
            else if ((cdr.Flags & CDHotSpotBegin.FlagEnum.SCRIPT) != 0)
            {
                alt = "スクリプト：" + alt;
            }
            else if ((cdr.Flags & CDHotSpotBegin.FlagEnum.EXTACTION) != 0)
            {
                alt = "拡張アクション：" + alt;
            }
            alt = alt.TrimEnd('\r', '\n');
            writer.AddAttribute(HtmlTextWriterAttribute.Title, alt);
            writer.AddAttribute(HtmlTextWriterAttribute.Type, "button");
            writer.RenderBeginTag(HtmlTextWriterTag.Button);
            ++iInHotSpot;
        }

        /// <summary>
        /// Unhandled hotspot types open nothing and leave the counter unchanged, so the matching
        /// end record closes only elements opened by other hotspots.
        /// </summary>
        void CDHotSpotBeginToHtmlOther(HtmlTextWriter writer, CDHotSpotBegin cdr)
        {
            writer.Write("<!-- {0} HotSpotType={1} -->", cdr.Type, cdr.HotSpotType);
        }

        /// <summary>
        /// Closes every open hotspot element, not just the innermost, and resets the count to zero.
        /// </summary>
        void CDHotSpotEndToHtml(HtmlTextWriter writer, CDRecord cdr)
        {
            while (iInHotSpot > 0)
            {
                writer.RenderEndTag();
                iInHotSpot--;
            }
        }

        void CDButtonToHtml(HtmlTextWriter writer, CDButton cdr)
        {
            AddFontInfoAttributes(writer, cdr.FontInfo);
            AddFontColorAttributes(writer, cdr.FontColor);
            writer.RenderBeginTag(HtmlTextWriterTag.Span);
            WriteText(writer, cdr.Text);
            writer.RenderEndTag();
        }

        /// <summary>
        /// Writes only "&lt;img" plus size and border attributes and leaves the tag open; the image
        /// header record that follows supplies src and the closing '&gt;'.
        /// </summary>
        void CDGraphicToHtml(HtmlTextWriter writer, CDGraphic cdr)
        {
            writer.WriteBeginTag("img");
            if (cdr.IsResize)
            {
                Size size = cdr.Size;
                writer.WriteAttribute("width", size.Width.ToString());
                writer.WriteAttribute("height", size.Height.ToString());
            }
            writer.WriteAttribute("border", "0");
        }

        /// <summary>
        /// A metafile header sets fSkipBitmap, so the next bitmap header writes nothing and clears
        /// it. ScanFiles applies the same rule, so the file list matches the emitted image URLs.
        /// </summary>
        void CDImageHeaderToHtml(HtmlTextWriter writer, ISavable cdr)
        {
            if (cdr is CDWinMetaHeader)
            {
                this.fSkipBitmap = true;
            }
            else if (cdr is CDBitmapHeader && this.fSkipBitmap)
            {
                this.fSkipBitmap = false;
                return;
            }
            string sImageUrl = DocumentPlaceHolder.MakeImageUrlString(cdr.UniqueFileName);
            writer.WriteAttribute("src", sImageUrl);
            writer.Write('>');
        }

        /// <summary>
        /// Outside a hotspot, a link record becomes an anchor wrapping an icon chosen by link type,
        /// with the link comment as its title. Inside a hotspot the enclosing anchor already uses
        /// the link.
        /// </summary>
        void CDLink2ToHtml(HtmlTextWriter writer, CDLink2 cdr)
        {
            if (iInHotSpot > 0)
            {
                return;
            }
            string sHref = DocumentPlaceHolder.MakeLinkUrlString(cdr.NotesLink);
            writer.AddAttribute(HtmlTextWriterAttribute.Href, sHref);
            writer.AddAttribute(HtmlTextWriterAttribute.Title, cdr.Comment);
            writer.RenderBeginTag(HtmlTextWriterTag.A);
            writer.WriteBeginTag("img");
            writer.WriteAttribute("border", "0");
            DocumentPlaceHolder.ResourceId rid;
            switch (cdr.LinkType)
            {
                case CDLink2.LinkTypeEnum.Anchor:
                    rid = DocumentPlaceHolder.ResourceId.BookmarkIcon;
                    break;
                case CDLink2.LinkTypeEnum.View:
                    rid = DocumentPlaceHolder.ResourceId.ViewIcon;
                    break;
                case CDLink2.LinkTypeEnum.Database:
                    rid = DocumentPlaceHolder.ResourceId.DatabaseIcon;
                    break;
                default:
                    rid = DocumentPlaceHolder.ResourceId.DocumentIcon;
                    break;
            }
            string sResourceUrl = DocumentPlaceHolder.MakeResourceUrlString(rid);
            writer.WriteAttribute("src", sResourceUrl);
            writer.WriteAttribute("style", "vertical-align:bottom;");
            writer.Write('>');
            writer.RenderEndTag();
        }

        /// <summary>
        /// Draws the rule as an empty span. Zero line height and font size keep its box at the
        /// given height; width is a percentage when FITTOWINDOW is set, for example width 80 gives
        /// "80%", and pixels otherwise.
        /// </summary>
        void CDHRuleToHtml(HtmlTextWriter writer, CDHRule cdr)
        {
            writer.AddStyleAttribute("line-height", "0px");
            writer.AddStyleAttribute("font-size", "0px");
            string sHeight = string.Format("{0}px", cdr.Height);
            writer.AddStyleAttribute(HtmlTextWriterStyle.Height, sHeight);
            string sWidthType = ((cdr.Flags & CDHRule.FlagEnum.FITTOWINDOW) != 0) ? "%" : "px";
            string sWidth = string.Format("{0}{1}", cdr.Width, sWidthType);
            writer.AddStyleAttribute(HtmlTextWriterStyle.Width, sWidth);
            if ((cdr.Flags & CDHRule.FlagEnum.USECOLOR) != 0)
            {
                string sBackgroundColor = wcc.ConvertToString(cdr.Color);
                writer.AddStyleAttribute(HtmlTextWriterStyle.BackgroundColor, sBackgroundColor);
            }
            // Unless NOSHADOW is set, a two-tone gray border is added (darker on the top and left
            // edges, lighter on the bottom and right).
            if ((cdr.Flags & CDHRule.FlagEnum.NOSHADOW) == 0)
            {
                writer.AddStyleAttribute("border", "solid 1px");
                writer.AddStyleAttribute("border-color", "#808080 #E0E0E0 #E0E0E0 #808080");
            }
            writer.RenderBeginTag(HtmlTextWriterTag.Span);
            writer.RenderEndTag();

        }

        /// <summary>
        /// Subtracts the current base margin and rounds to 2 decimals; a margin left of the base
        /// becomes 0. Example: base 72 and absolute 108.456 give 36.46.
        /// </summary>
        double GetRelativeLeftMargin(double dblAbsoluteLeftMargin)
        {
            double dblRelativeLeftMargin = dblAbsoluteLeftMargin - dblCurrentLeftMargin;
            if (dblRelativeLeftMargin < 0.0)
            {
                dblRelativeLeftMargin = 0.0;
            }
            else
            {
                dblRelativeLeftMargin = Math.Round(dblRelativeLeftMargin, 2);
            }
            return (Math.Max(dblRelativeLeftMargin, 0.0));
        }

        /// <summary>
        /// Must be balanced by PopAbsoluteLeftMargin; the table cell and table end handlers pair
        /// them per cell.
        /// </summary>
        void PushAbsoluteLeftMargin(double dblLeftMargin)
        {
            stkLeftMargin.Push(dblCurrentLeftMargin);
            dblCurrentLeftMargin = dblLeftMargin;
        }

        void PopAbsoluteLeftMargin()
        {
            dblCurrentLeftMargin = stkLeftMargin.Pop();
        }

        /// <summary>
        /// Collects savable records in record order and appends the files held by records that
        /// contain their own savables. A bitmap header following a metafile header is left out, the
        /// same rule CDImageHeaderToHtml uses.
        /// </summary>
        void ScanFiles()
        {
            bool fSkipBitmap = false;
            this.lstFile = new List<ISavable>();
            foreach (CDRecord cdr in CDRecords)
            {
                if (cdr is ISavable)
                {
                    if (cdr is CDBitmapHeader && fSkipBitmap)
                    {
                        fSkipBitmap = false;
                    }
                    else
                    {
                        this.lstFile.Add((ISavable)cdr);
                        if (cdr is CDWinMetaHeader)
                        {
                            fSkipBitmap = true;
                        }
                    }
                }
                if (cdr is IHasSavables)
                {
                    this.lstFile.AddRange(((IHasSavables)cdr).Files);
                }
            }
            return;
        }

        /// <summary>
        /// Indexes paragraph definitions by id. Dictionary.Add throws ArgumentException if two
        /// definitions share a PabId.
        /// </summary>
        private void ScanPabDefinitions()
        {
            this.dicPabDefinition = new Dictionary<ushort, CDPabDefinition>();
            foreach (CDRecord cdr in CDRecords)
            {
                if (cdr is CDPabDefinition)
                {
                    CDPabDefinition cdrPd = (CDPabDefinition)cdr;
                    this.dicPabDefinition.Add(cdrPd.PabId, cdrPd);
                }
            }
            return;
        }

        #region IHasSavable Members
        /// <summary>
        /// Built on first access and cached; later reads return the same list.
        /// </summary>
        public ICollection<ISavable> Files
        {
            get
            {
                if (lstFile == null)
                {
                    this.ScanFiles();
                }
                return lstFile;
            }
        }

        #endregion

        private List<ISavable> lstFile;
        private Dictionary<ushort, CDPabDefinition> dicPabDefinition;
        /// <summary>
        /// Built on first access from the record list and cached.
        /// </summary>
        public IDictionary<ushort, CDPabDefinition> PabDefinitions 
        { 
            get 
            {
                if (dicPabDefinition == null)
                {
                    this.ScanPabDefinitions();
                }
                return dicPabDefinition; 
            } 
        }

        private CompositeItem itemRoot;

        CDRecordList cdrs;
        /// <summary>
        /// The paragraph definition most recently selected by a paragraph reference; it is used
        /// when a pending break is written.
        /// </summary>
        CDPabDefinition cdrCurrentPabDefinition;
        /// <summary>
        /// Set by a paragraph record and cleared once its p tag is written.
        /// </summary>
        bool fParagraphRequired = false;
        /// <summary>
        /// The number of hotspot elements currently open; it is incremented by hotspot begins and
        /// reset to zero by any hotspot end.
        /// </summary>
        int iInHotSpot = 0;
        /// <summary>
        /// Separate from the local of the same name in ScanFiles; this one carries the
        /// metafile-then-bitmap skip across rendering calls.
        /// </summary>
        bool fSkipBitmap;
    }
}
