#region

using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using NorleNo.Common.Base;
using NorleNo.Common.Db.DeviceDb;
using NorleNo.Common.Db.DeviceDb.Catalog;
using NorleNo.Common.GdeGfxlib;
using NorleNo.Common.ProjMgmt.DWR;
using NorleNo.Common.ProjMgmt.Library;
using NorleNo.Common.ProjMgmt.Model;

#endregion

namespace NorleNo.Common.ProjMgmt.DatasheetGen
{
    /// <summary>
    /// Generator class responsible for generating the datasheet content
    /// </summary>
    public class NordaVexGenGenerator
    {
        #region private method

        #region want these methods in all user's local repo

        /// <summary>
        /// Each image path getter rebuilds its path on every read from the running application's
        /// install location and two fixed subfolders, so the bundled pictures must sit under that
        /// install tree; nothing here checks that the file exists.
        /// </summary>
        internal string ImagePathBootloaderApp1
        {
            get
            {
                return Path.Combine(CyApp.GetCurrentApp().InstallLocation, IMAGE_FOLDER1_NAME, IMAGE_FOLDER2_NAME,
                    "BootloaderApp1.png");
            }
        }

        /// <summary>
        /// Second bootloader memory-map picture; GenerateBootloaderSection picks it when the
        /// bootloadable targets a bootloader that supports two applications.
        /// </summary>
        internal string ImagePathBootloaderApp2
        {
            get
            {
                return Path.Combine(CyApp.GetCurrentApp().InstallLocation, IMAGE_FOLDER1_NAME, IMAGE_FOLDER2_NAME,
                    "BootloaderApp2.png");
            }
        }

        /// <summary>
        /// Logo used in the chapter headers and, at a larger size, on the title page.
        /// </summary>
        internal string ImagePathGaldeniaPerformLogo
        {
            get
            {
                return Path.Combine(CyApp.GetCurrentApp().InstallLocation, IMAGE_FOLDER1_NAME, IMAGE_FOLDER2_NAME,
                    "GaldeniaPerformLogo.jpg");
            }
        }

        /// <summary>
        /// A picture file as the document model takes it (through ImageSource, read with ImageSharp).
        /// </summary>
        private static MigraDocCore.DocumentObjectModel.MigraDoc.DocumentObjectModel.Shapes.ImageSource.IImageSource ImageFromFile(string path)
        {
            // MigraDocCore's ImageSource keeps its image decoder in a static slot. The first call
            // from any instance installs an ImageSharp-based implementation with 32-bit RGBA
            // pixels, and every later call reuses it.
            if (MigraDocCore.DocumentObjectModel.MigraDoc.DocumentObjectModel.Shapes.ImageSource.ImageSourceImpl == null)
            {
                MigraDocCore.DocumentObjectModel.MigraDoc.DocumentObjectModel.Shapes.ImageSource.ImageSourceImpl =
                    new PdfSharpCore.Utils.ImageSharpImageSource<SixLabors.ImageSharp.PixelFormats.Rgba32>();
            }
            // Every header logo and figure in the document is loaded through this one helper.
            return MigraDocCore.DocumentObjectModel.MigraDoc.DocumentObjectModel.Shapes.ImageSource.FromFile(path);
        }

        /// <summary>
        /// Fallback picture for the overview chapter when the device has no block diagram path.
        /// </summary>
        internal string ImagePathNoImageFile
        {
            get
            {
                return Path.Combine(CyApp.GetCurrentApp().InstallLocation, IMAGE_FOLDER1_NAME, IMAGE_FOLDER2_NAME,
                    "NoImageAvailable.png");
            }
        }

        #endregion

        /// <summary>
        /// Gives the first-page header and the first-page footer of the newest section one empty
        /// paragraph each. Only the title page calls it, right after adding its own section,
        /// because the method works on document.LastSection.
        /// </summary>
        private void DefineEmptyHeaderFooter(MigraDocCore.DocumentObjectModel.Document document)
        {
            MigraDocCore.DocumentObjectModel.Section sect = document.LastSection;

            MigraDocCore.DocumentObjectModel.HeaderFooter hf = sect.Headers.FirstPage;
            hf.AddParagraph("");

            MigraDocCore.DocumentObjectModel.HeaderFooter hfer = sect.Footers.FirstPage;
            hfer.AddParagraph("");
        }

        /// <summary>
        /// Creates the project folder if it is missing, then the image temp folder inside it. The
        /// second step runs only when the first one succeeded, and an exception from either step
        /// becomes the returned error instead of propagating.
        /// </summary>
        private CyErr CreateDSGenTempFolder()
        {
            var err = CyErr.Ok;
            try
            {
                // NOTE: Design temp folder must exist before we check the asnyc cache folder, over in
                // CyCompAsyncCache.CyCompDevInfo.GetAsyncCacheFolderPath() or our temp dir is removed before we get a chance to use it
                string projectPath = ProjFolderPath;
                if (!Directory.Exists(projectPath))
                {
                    Directory.CreateDirectory(projectPath);
                }
            }
            catch (Exception ex)
            {
                err = new CyErr(ex);
            }
            if (err.IsOk)
            {
                try
                {
                    // GetDSGenTempFolderPath appends the fixed DSGEN_FOLDER name, so images and
                    // the DDL file end up in that subfolder of the project folder.
                    string tempFolder = GetDSGenTempFolderPath(ProjFolderPath);
                    if (!Directory.Exists(tempFolder))
                    {
                        Directory.CreateDirectory(tempFolder);
                    }
                }
                catch (Exception ex)
                {
                    err = new CyErr(ex);
                }
            }
            return err;
        }

        private void DefineHeaderFooter(MigraDocCore.DocumentObjectModel.Document document, string sectionTitle,
            bool includePageNumber)
        {
            MigraDocCore.DocumentObjectModel.Section sect = document.LastSection;
            // With separate odd and even headers switched on, Primary serves odd pages and
            // EvenPage serves even pages, so every header and footer item below is added twice,
            // once for each set.
            sect.PageSetup.OddAndEvenPagesHeaderFooter = true;

            // setup header for odd pages (right-hand pages)
            MigraDocCore.DocumentObjectModel.HeaderFooter hf = sect.Headers.Primary;
            // On odd pages the title sits at the left and the logo at the right margin. The
            // even-page block below mirrors this, with the title at the right and the logo at the
            // left.
            MigraDocCore.DocumentObjectModel.Paragraph p = hf.AddParagraph(sectionTitle);
            p.Format.Alignment = MigraDocCore.DocumentObjectModel.ParagraphAlignment.Left;
            MigraDocCore.DocumentObjectModel.Shapes.Image img = sect.Headers.Primary.AddImage(ImageFromFile(ImagePathGaldeniaPerformLogo));
            // The height is fixed at 1 cm and the aspect lock lets the width follow the picture's
            // proportions.
            img.Height = "1.0 cm";
            img.LockAspectRatio = true;
            // The logo is placed relative to the header line vertically and to the margin
            // horizontally, so the Top and Left values below are measured from those.
            img.RelativeVertical = MigraDocCore.DocumentObjectModel.Shapes.RelativeVertical.Line;
            img.RelativeHorizontal = MigraDocCore.DocumentObjectModel.Shapes.RelativeHorizontal.Margin;
            img.Top = MigraDocCore.DocumentObjectModel.Shapes.ShapePosition.Top;
            img.Left = MigraDocCore.DocumentObjectModel.Shapes.ShapePosition.Right;
            // With Through wrapping, header text is not pushed aside by the logo, so the title and
            // the logo share the same header line.
            img.WrapFormat.Style = MigraDocCore.DocumentObjectModel.Shapes.WrapStyle.Through;

            // setup header for even pages (left-hand pages)
            MigraDocCore.DocumentObjectModel.HeaderFooter hfEvenVar = sect.Headers.EvenPage;
            MigraDocCore.DocumentObjectModel.Shapes.Image imgEvenVar = hfEvenVar.AddImage(ImageFromFile(ImagePathGaldeniaPerformLogo));
            imgEvenVar.Height = "1.0 cm";
            imgEvenVar.LockAspectRatio = true;
            imgEvenVar.RelativeVertical = MigraDocCore.DocumentObjectModel.Shapes.RelativeVertical.Line;
            imgEvenVar.RelativeHorizontal = MigraDocCore.DocumentObjectModel.Shapes.RelativeHorizontal.Margin;
            imgEvenVar.Top = MigraDocCore.DocumentObjectModel.Shapes.ShapePosition.Top;
            imgEvenVar.Left = MigraDocCore.DocumentObjectModel.Shapes.ShapePosition.Left;
            imgEvenVar.WrapFormat.Style = MigraDocCore.DocumentObjectModel.Shapes.WrapStyle.Through;

            // hf is reused for the even-page title, which goes into the same even header that
            // already holds the mirrored logo.
            hf = sect.Headers.EvenPage;
            p = hf.AddParagraph(sectionTitle);
            p.Format.Alignment = MigraDocCore.DocumentObjectModel.ParagraphAlignment.Right;

            // The leading tab moves the date and time to the centre tab stop at 8 cm that
            // DefineStyles sets on the Footer style. The short date and time strings use the
            // thread culture, which worker_DoWork sets to invariant.
            string genTimeString = "\t" + m_genTime.ToShortDateString() + " " + m_genTime.ToShortTimeString();
            // Example: project Blinky gives 'Blinky', a space, the resource footer title, then the
            // tab and the time stamp.
            string footerTitle = ProjName + " " + NordaVexGenRes.FooterDocumentTitle + genTimeString;

            // add footers for both odd and even pages.
            MigraDocCore.DocumentObjectModel.HeaderFooter hfer = sect.Footers.Primary;
            MigraDocCore.DocumentObjectModel.Paragraph pfer = hfer.AddParagraph(footerTitle);
            pfer.Format.Alignment = MigraDocCore.DocumentObjectModel.ParagraphAlignment.Left;

            hfer = sect.Footers.EvenPage;
            pfer = hfer.AddParagraph(footerTitle);
            pfer.Format.Alignment = MigraDocCore.DocumentObjectModel.ParagraphAlignment.Left;

            // The tab moves the page field toward the right edge. The paragraph is built once, and
            // the even footer gets a clone so that each footer owns its own copy.
            if (includePageNumber)
            {
                // add the Page number field for both even and odd pages.
                var pn = new MigraDocCore.DocumentObjectModel.Paragraph();
                pn.AddTab();
                pn.AddPageField();
                pn.Format.Alignment = MigraDocCore.DocumentObjectModel.ParagraphAlignment.Right;
                sect.Footers.Primary.Add(pn);
                sect.Footers.EvenPage.Add(pn.Clone()); // only Clone the Element
            }
        }

        private void DefineContentChapter(MigraDocCore.DocumentObjectModel.Document document, string sectionTitle,
            bool numberPages)
        {
            // Each chapter increments the chapter counter and resets the section and subsection
            // counters to 0. AddTOCEntry reads those zeros as chapter level.
            m_ChapterNum++;
            m_SectionNum = 0;
            m_SubSectionNum = 0;
            // Every chapter is its own MigraDoc section. DefineHeaderFooter below works on
            // document.LastSection, so it must follow AddSection; chapters always get page
            // numbers.
            MigraDocCore.DocumentObjectModel.Section sect = document.AddSection();
            sect.Comment = sectionTitle;
            // Example: the third chapter titled Clocks gets the text '3 Clocks'. Comment keeps the
            // bare title and Tag keeps the numbered one.
            string title = m_ChapterNum + " " + sectionTitle;
            sect.Tag = title;
            DefineHeaderFooter(document, title, true);

            if (numberPages)
            {
                // Only the overview chapter asks for this, so page numbering starts again at 1
                // after the front matter.
                sect.PageSetup.StartingNumber = 1;
            }

            // Heading1 has PageBreakBefore set in DefineStyles, so each chapter heading starts a
            // new page. The bookmark uses the bare title, which is the name that the contents
            // hyperlink in AddTOCEntry points at.
            MigraDocCore.DocumentObjectModel.Paragraph p = document.LastSection.AddParagraph(title, "Heading1");
            p.AddBookmark(sectionTitle);
            p.Format.SpaceBefore = "0.5cm";
            p.Format.SpaceAfter = "0.5cm";

            // Section 0 and subsection 0 make this a top-level contents line.
            AddTOCEntry(sectionTitle, m_ChapterNum, m_SectionNum, m_SubSectionNum);
        }

        private void DefineContentSection(MigraDocCore.DocumentObjectModel.Document document, string sectionTitle)
        {
            // A section keeps the chapter number, increments its own counter and resets the
            // subsection counter. It adds paragraphs only and no MigraDoc section, so code holding
            // the chapter's section still writes into the right place.
            m_SectionNum++;
            m_SubSectionNum = 0;

            // Example: the second section of chapter 3, titled Interrupts, gives '3.2 Interrupts'
            // in Heading2 style.
            string title = m_ChapterNum + "." + m_SectionNum + " " + sectionTitle;
            MigraDocCore.DocumentObjectModel.Paragraph p = document.LastSection.AddParagraph(title, "Heading2");
            p.Tag = title;
            p.Format.SpaceBefore = "0.5cm";
            p.Format.SpaceAfter = "0.5cm";
            p.AddBookmark(sectionTitle);

            AddTOCEntry(sectionTitle, m_ChapterNum, m_SectionNum, m_SubSectionNum);
        }

        private void DefineContentSubSection(MigraDocCore.DocumentObjectModel.Document document, string sectionTitle)
        {
            // Only the subsection counter moves, so subsections under one section are numbered 1,
            // 2, 3 until the next section or chapter resets the counter.
            m_SubSectionNum++;

            // Example: the third subsection of section 2 in chapter 8 gives '8.2.3 ' followed by
            // the title, in Heading3 style.
            string title = m_ChapterNum + "." + m_SectionNum + "." + m_SubSectionNum + " " + sectionTitle;
            MigraDocCore.DocumentObjectModel.Paragraph p = document.LastSection.AddParagraph(title, "Heading3");
            p.Tag = title;
            p.Format.SpaceBefore = "0.5cm";
            p.Format.SpaceAfter = "0.5cm";
            p.AddBookmark(sectionTitle);

            AddTOCEntry(sectionTitle, m_ChapterNum, m_SectionNum, m_SubSectionNum);
        }

        /// <summary>
        /// Returns Ok when the file does not exist or can be opened with exclusive write access.
        /// Any failure while opening, whatever its cause, is reported as the output-file-in-use
        /// error.
        /// </summary>
        private static CyErr CheckFile(string filePath)
        {
            CyErr err = CyErr.Ok;
            try
            {
                if (File.Exists(filePath))
                {
                    // The handle is opened and closed straight away; only whether the open
                    // succeeds matters.
                    using (File.Open(filePath, FileMode.Open, FileAccess.Write, FileShare.None))
                    {
                    }
                }
            }
            catch
            {
                err = new CyErr(NordaVexGenRes.ErrorMsgOutputFileInUse);
            }

            return err;
        }

        #region Document Doc Methods

        /// <summary>
        /// Defines all the styles used in datasheet file
        /// </summary>
        /// <param name="document">Document object</param>
        public void DefineStyles(MigraDocCore.DocumentObjectModel.Document document)
        {
            // Get the predefined style Normal.
            var style = document.Styles["Normal"];
            // Normal font
            style.Font.Name = "Arial";
            // The table generator receives the Normal font size after it is set, so tables follow
            // the same 10 pt base as body text.
            style.Font.Size = 10;
            double fontSize = style.Font.Size.Point;
            NordaVexTableGenerator.SetDefaultFontSize(fontSize);

            // Heading1  font
            style = document.Styles["Heading1"];
            style.Font.Name = "Arial";
            style.Font.Size = 14;
            style.Font.Bold = true;
            // Every Heading1 paragraph, which means every chapter title, forces a page break
            // before it.
            style.ParagraphFormat.PageBreakBefore = true;
            style.ParagraphFormat.SpaceAfter = 6;

            // Heading2 font
            style = document.Styles["Heading2"];
            style.Font.Name = "Arial";
            style.Font.Size = 12;
            style.Font.Bold = true;
            style.ParagraphFormat.PageBreakBefore = false;
            style.ParagraphFormat.SpaceBefore = 6;
            style.ParagraphFormat.SpaceAfter = 6;

            // Heading3 font
            style = document.Styles["Heading3"];
            style.Font.Name = "Arial";
            style.Font.Size = 10;
            style.Font.Bold = true;
            style.Font.Italic = true;
            style.ParagraphFormat.SpaceBefore = 6;
            style.ParagraphFormat.SpaceAfter = 3;


            // Header font
            style = document.Styles["Header"];
            // Header paragraphs get a right-aligned tab stop at 16 cm, the right end of the text
            // line used by the header layout.
            style.ParagraphFormat.AddTabStop("16.0 cm", MigraDocCore.DocumentObjectModel.TabAlignment.Right);

            // Footer font
            style = document.Styles["Footer"];
            // The centre stop at 8 cm is where the tab inside the footer's date and time string
            // lands.
            style.ParagraphFormat.AddTabStop("8.0 cm", MigraDocCore.DocumentObjectModel.TabAlignment.Center);

            // Create a new style for the table of contents
            style = document.Styles.AddStyle("TOC", "Normal");
            // Contents lines end with a tab. This right-aligned dotted stop at 16 cm is where the
            // page reference is printed, joined to the title by dots.
            style.ParagraphFormat.AddTabStop("16.0 cm", MigraDocCore.DocumentObjectModel.TabAlignment.Right,
                MigraDocCore.DocumentObjectModel.TabLeader.Dots);
            style.ParagraphFormat.Font.Color = MigraDocCore.DocumentObjectModel.Colors.Blue;

            // Create an indented style for the toc sub entries
            style = document.Styles.AddStyle("TOCIndent1", "Normal");
            // The indented contents styles add a left stop, so the leading tab written by
            // AddTOCEntry moves section entries in by 0.75 cm and subsection entries (TOCIndent2)
            // by 1.5 cm.
            style.ParagraphFormat.AddTabStop("0.75cm", MigraDocCore.DocumentObjectModel.TabAlignment.Left);
            style.ParagraphFormat.AddTabStop("16.0 cm", MigraDocCore.DocumentObjectModel.TabAlignment.Right,
                MigraDocCore.DocumentObjectModel.TabLeader.Dots);
            style.ParagraphFormat.Font.Color = MigraDocCore.DocumentObjectModel.Colors.Blue;

            // Create an indented style for the toc sub entries
            style = document.Styles.AddStyle("TOCIndent2", "Normal");
            style.ParagraphFormat.AddTabStop("1.5cm", MigraDocCore.DocumentObjectModel.TabAlignment.Left);
            style.ParagraphFormat.AddTabStop("16.0 cm", MigraDocCore.DocumentObjectModel.TabAlignment.Right,
                MigraDocCore.DocumentObjectModel.TabLeader.Dots);
            style.ParagraphFormat.Font.Color = MigraDocCore.DocumentObjectModel.Colors.Blue;

            // Create a new style for the bullet list
            style = document.Styles.AddStyle("MyBulletList", "Normal");
            // The bullet styles use a hanging indent. Text starts at the left indent, the first
            // line begins half a centimetre earlier for the bullet, and the tab stop lines the
            // text back up. Each deeper style shifts both positions by 0.5 cm.
            style.ParagraphFormat.LeftIndent = "1.0cm";
            style.ParagraphFormat.FirstLineIndent = "-0.5cm";
            style.ParagraphFormat.AddTabStop("1.0cm", MigraDocCore.DocumentObjectModel.TabAlignment.Left);

            // Create a second style for the next bullet list
            style = document.Styles.AddStyle("MyBulletList2", "Normal");
            style.ParagraphFormat.LeftIndent = "1.5cm";
            style.ParagraphFormat.FirstLineIndent = "-0.5cm";
            style.ParagraphFormat.AddTabStop("1.5cm", MigraDocCore.DocumentObjectModel.TabAlignment.Left);

            // Create a third style for the next bullet list
            style = document.Styles.AddStyle("MyBulletList3", "Normal");
            style.ParagraphFormat.LeftIndent = "2.0cm";
            style.ParagraphFormat.FirstLineIndent = "-0.5cm";
            style.ParagraphFormat.AddTabStop("2.0cm", MigraDocCore.DocumentObjectModel.TabAlignment.Left);
        }

        /// <summary>
        /// Generates title page
        /// </summary>
        /// <param name="document">Document object</param>
        private void GenerateTitlePage(MigraDocCore.DocumentObjectModel.Document document)
        {
            // The title page gets its own section so that its empty header and footer and its
            // large logo do not carry over to later pages.
            MigraDocCore.DocumentObjectModel.Section section = document.AddSection();

            // Must come right after AddSection, because it fills document.LastSection.
            DefineEmptyHeaderFooter(document);

            // Put a logo in the header
            GenerateExtraSpace(document.LastSection);
            // The 3 cm logo is added to the primary header at the right margin, not to the body,
            // so it is drawn above the body text.
            MigraDocCore.DocumentObjectModel.Shapes.Image img = section.Headers.Primary.AddImage(ImageFromFile(ImagePathGaldeniaPerformLogo));
            img.Height = "3.0 cm";
            img.LockAspectRatio = true;
            img.RelativeHorizontal = MigraDocCore.DocumentObjectModel.Shapes.RelativeHorizontal.Margin;
            img.Left = MigraDocCore.DocumentObjectModel.Shapes.ShapePosition.Right;
            img.WrapFormat.Style = MigraDocCore.DocumentObjectModel.Shapes.WrapStyle.Through;

            // 33 blank paragraphs push the title block far down the page.
            GenerateExtraSpace(document.LastSection, 33);

            // Define styles
            var titleStyle = document.Styles.AddStyle("ArialBigBold", "Normal");
            // These styles are added here rather than in DefineStyles, and the paragraphs below
            // still set font name, size and bold directly on top of the style.
            titleStyle.Font.Name = "ArialBold";
            titleStyle.Font.Size = 22;
            titleStyle.Font.Bold = true;

            MigraDocCore.DocumentObjectModel.Style docInfoStyle = document.Styles.AddStyle("ArialSmall", "Normal");
            docInfoStyle.Font.Name = "Arial";
            docInfoStyle.Font.Size = 10;
            docInfoStyle.Font.Bold = false;

            // The title block has two right-aligned 22 pt bold lines: a fixed resource line and
            // then GetDocumentTitle.
            MigraDocCore.DocumentObjectModel.Paragraph p = section.AddParagraph(NordaVexGenRes.TitlePageTitleLine1);
            p.Format.Alignment = MigraDocCore.DocumentObjectModel.ParagraphAlignment.Right;
            p.Style = titleStyle.Name;
            p.Format.Font.Name = "Arial";
            p.Format.Font.Size = 22;
            p.Format.Font.Bold = true;
            p.Format.SpaceAfter = 3;
            p.Format.SpaceBefore = 3;

            p = section.AddParagraph(GetDocumentTitle());
            p.Format.Alignment = MigraDocCore.DocumentObjectModel.ParagraphAlignment.Right;
            p.Style = titleStyle.Name;
            p.Format.Font.Name = "Arial";
            p.Format.Font.Size = 22;
            p.Format.Font.Bold = true;
            p.Format.SpaceAfter = 3;
            p.Format.SpaceBefore = 3;

            GenerateExtraSpace(section);

            // m_genTime is turned into text by string concatenation, so it uses the thread
            // culture, which is invariant on the worker thread.
            AddTitlePageDocInfoLine(section, NordaVexGenRes.TitlePageTitleLine3 + m_genTime, docInfoStyle.Name);
            // GetUserName returns the current Windows identity name, the same value that
            // GeneratePdfSharp stores as the document author.
            AddTitlePageDocInfoLine(section, NordaVexGenRes.TitlePageTitleLine4 + GetUserName(), docInfoStyle.Name);
            AddTitlePageDocInfoLine(section, NordaVexGenRes.TitlePageTitleLine5 + ProjName, docInfoStyle.Name);
            CyApp theApp = CyApp.GetCurrentApp();
            // The application's marketing name with its version goes into the info block.
            string publisherVersion = theApp.AppMarketingProductNameWithVersion;
            AddTitlePageDocInfoLine(section, NordaVexGenRes.TitlePageTitleLine6 + publisherVersion, docInfoStyle.Name);
            GenerateExtraSpace(document.LastSection, 5);
            // Six right-aligned address lines come from resources, each added through
            // AddTitlePageAddressLine.
            AddTitlePageAddressLine(section, NordaVexGenRes.TitlePageAddressLine1);
            AddTitlePageAddressLine(section, NordaVexGenRes.TitlePageAddressLine2);
            AddTitlePageAddressLine(section, NordaVexGenRes.TitlePageAddressLine3);
            AddTitlePageAddressLine(section, NordaVexGenRes.TitlePageAddressLine4);
            AddTitlePageAddressLine(section, NordaVexGenRes.TitlePageAddressLine5);
            AddTitlePageAddressLine(section, NordaVexGenRes.TitlePageAddressLine6);
        }

        /// <summary>
        /// Adds a right-aligned 12 pt bold line for the title page info block. The named style is
        /// applied first, and the direct format settings that follow override it.
        /// </summary>
        private static void AddTitlePageDocInfoLine(MigraDocCore.DocumentObjectModel.Section sect, string line,
            string styleName)
        {
            MigraDocCore.DocumentObjectModel.Paragraph p = sect.AddParagraph(line);
            p.Style = styleName;
            p.Format.Alignment = MigraDocCore.DocumentObjectModel.ParagraphAlignment.Right;
            p.Format.Font.Name = "Arial";
            p.Format.Font.Size = 12;
            p.Format.Font.Bold = true;
            p.Format.SpaceAfter = 3;
            p.Format.SpaceBefore = 3;
        }

        /// <summary>
        /// Adds a right-aligned 11 pt plain line with 2 pt spacing, used for the address block at
        /// the bottom of the title page.
        /// </summary>
        private static void AddTitlePageAddressLine(MigraDocCore.DocumentObjectModel.Section sect, string line)
        {
            MigraDocCore.DocumentObjectModel.Paragraph p = sect.AddParagraph(line);
            p.Format.Alignment = MigraDocCore.DocumentObjectModel.ParagraphAlignment.Right;
            p.Format.Font.Name = "Arial";
            p.Format.Font.Size = 11;
            p.Format.Font.Bold = false;
            p.Format.SpaceBefore = 2;
            p.Format.SpaceAfter = 2;
        }

        /// <summary>
        /// Generates copyright page
        /// </summary>
        /// <param name="document">Document object</param>
        private void GenerateCopyrightPage(MigraDocCore.DocumentObjectModel.Document document)
        {
            MigraDocCore.DocumentObjectModel.Section section = document.AddSection();
            section.Comment = NordaVexGenRes.CopyrightPageCopyrightSectionTitle;

            DefineHeaderFooter(document, NordaVexGenRes.HeaderCopyrightsTitle, false);

            // Copyright description
            MigraDocCore.DocumentObjectModel.Paragraph p = document.LastSection.AddParagraph(
                NordaVexGenRes.CopyrightPageCopyrightSectionTitle);
            p.Format.Font.Bold = true;
            p.Format.Font.Size = 9;
            // The resource text is a format string whose {0} receives the year of the generation
            // time.
            string value = String.Format(NordaVexGenRes.CopyrightPagePara1, m_genTime.Year);
            MigraDocCore.DocumentObjectModel.Paragraph p1 = document.LastSection.AddParagraph(
                value);
            p1.Format.SpaceBefore = 5;
            p1.Format.SpaceAfter = 5;
            p1.Format.Font.Size = 9;

            GenerateExtraSpace(document.LastSection);

            // Trademark
            p = document.LastSection.AddParagraph(NordaVexGenRes.CopyrightPageTrademarkSectionTitle);
            p.Format.Font.Bold = true;
            p.Format.Font.Size = 9;
            p1 = document.LastSection.AddParagraph(
                NordaVexGenRes.CopyrightPagePara2);
            p1.Format.SpaceBefore = 5;
            p1.Format.SpaceAfter = 5;
            p1.Format.Font.Size = 9;

            GenerateExtraSpace(document.LastSection);

            // Patent
            p = document.LastSection.AddParagraph(NordaVexGenRes.CopyrightPagePatentSectionTitle);
            p.Format.Font.Bold = true;
            p.Format.Font.Size = 9;
            p1 = document.LastSection.AddParagraph(NordaVexGenRes.CopyrightPagePara3);
            p1.Format.SpaceBefore = 5;
            p1.Format.SpaceAfter = 5;
            p1.Format.Font.Size = 9;

            GenerateExtraSpace(document.LastSection);

            // Disclaimer
            p = document.LastSection.AddParagraph(NordaVexGenRes.CopyrightPageDisclaimerSectionTitle);
            p.Format.Font.Bold = true;
            p.Format.Font.Size = 9;
            p1 = document.LastSection.AddParagraph(NordaVexGenRes.CopyrightPageDisclaimerPara);
            p1.Format.SpaceBefore = 5;
            p1.Format.SpaceAfter = 5;
            p1.Format.Font.Size = 9;

            GenerateExtraSpace(document.LastSection);

            // Flash security
            p = document.LastSection.AddParagraph(NordaVexGenRes.CopyrightPageFlashSectionTitle);
            p.Format.Font.Bold = true;
            p.Format.Font.Size = 9;
            p1 = document.LastSection.AddParagraph(NordaVexGenRes.CopyrightPageFlashPara1);
            p1.Format.SpaceBefore = 5;
            p1.Format.SpaceAfter = 5;
            p1.Format.Font.Size = 9;
            p1 = document.LastSection.AddParagraph(NordaVexGenRes.CopyrightPageFlashPara2);
            p1.Format.SpaceBefore = 5;
            p1.Format.SpaceAfter = 5;
            p1.Format.Font.Size = 9;
        }

        /// <summary>
        /// Generates table of contents page
        /// </summary>
        /// <param name="document">Document object</param>
        private void GenerateTableOfContents(MigraDocCore.DocumentObjectModel.Document document)
        {
            // TOCSection is kept so that AddTOCEntry can append lines while later chapters are
            // built. This must run before the first DefineContentChapter, or the field is still
            // null when the first entry is added.
            MigraDocCore.DocumentObjectModel.Section section = document.AddSection();
            TOCSection = section;
            section.Comment = NordaVexGenRes.TableOfContentsTitle;

            DefineHeaderFooter(document, NordaVexGenRes.HeaderTableOfContentsTitle, false);

            MigraDocCore.DocumentObjectModel.Paragraph p = section.AddParagraph(NordaVexGenRes.TableOfContentsTitle);
            p.Format.Font.Size = 14;
            p.Format.Font.Bold = true;
            p.Format.SpaceAfter = 24;
            // Outline level 1 puts the contents title into the document outline at the top level.
            p.Format.OutlineLevel = MigraDocCore.DocumentObjectModel.OutlineLevel.Level1;
        }

        /// <summary>
        /// Adds TOC entry
        /// </summary>
        /// <param name="title">TOC entry title</param>
        /// <param name="chapNum">Chapter number</param>
        /// <param name="sectNum">Section number</param>
        /// <param name="subSectNum">SubSection number</param>
        private void AddTOCEntry(string title, int chapNum, int sectNum, int subSectNum)
        {
            // Appends one linked line to TOCSection. The counters decide the level: section 0
            // means a chapter, subsection 0 means a section, and anything else is a subsection.
            MigraDocCore.DocumentObjectModel.Paragraph p = TOCSection.AddParagraph();
            string tocStyle;
            string formattedTitle;
            if (sectNum > 0)
            {
                if (subSectNum > 0)
                {
                    tocStyle = "TOCIndent2";
                    // Example: (3, 2, 1, 'UART_1') gives a tab, '3.2.1 UART_1' and a tab, styled
                    // TOCIndent2.
                    formattedTitle = "\t" + chapNum + "." + sectNum + "." + subSectNum + " " + title + "\t";
                }
                else
                {
                    tocStyle = "TOCIndent1";
                    formattedTitle = "\t" + chapNum + "." + sectNum + " " + title + "\t";
                }
            }
            else
            {
                tocStyle = "TOC";
                // Chapter lines have no leading tab, so they start at the left margin.
                formattedTitle = chapNum + " " + title + "\t";
            }

            p.Style = tocStyle;
            // The hyperlink targets the bookmark named by the bare title, which the matching
            // heading adds. Its page-reference field prints the page on which that bookmark lands
            // after layout, at the dotted 16 cm stop.
            MigraDocCore.DocumentObjectModel.Hyperlink hyperlink = p.AddHyperlink(title);
            hyperlink.AddText(" " + formattedTitle);
            hyperlink.AddPageRefField(title);
            hyperlink.AddText(" ");
        }

        #endregion

        #region Content Doc Methods

        /// <summary>
        /// Generates table title paragraph
        /// </summary>
        /// <param name="section">Section object</param>
        /// <param name="number">Table number</param>
        /// <param name="title">Table title</param>
        /// <returns>Generated table title paragraph</returns>
        private static MigraDocCore.DocumentObjectModel.Paragraph GenerateTableTitle(
            MigraDocCore.DocumentObjectModel.Section section, int number, string title)
        {
            // The caption text is the resource word, a space, the number, a period, a space and
            // the title; for example, number 4 gives '<word> 4. <title>'. Callers pass
            // m_TableNum++, so each caption uses the current number and advances it.
            MigraDocCore.DocumentObjectModel.Paragraph p =
                section.AddParagraph(NordaVexGenRes.TableTitleWord + " " + number + ". " + title);
            p.Format.Alignment = MigraDocCore.DocumentObjectModel.ParagraphAlignment.Left;
            p.Format.SpaceBefore = "0.5cm";
            p.Format.SpaceAfter = 2;
            return p;
        }

        /// <summary>
        /// Generates figure title paragraph
        /// </summary>
        /// <param name="section">Section object</param>
        /// <param name="number">Figure number</param>
        /// <param name="title">Figure title</param>
        /// <returns>Generated figure title paragraph</returns>
        private MigraDocCore.DocumentObjectModel.Paragraph GenerateFigureTitle(
            MigraDocCore.DocumentObjectModel.Section section, int number, string title)
        {
            // Figure captions are centred with half a centimetre above and below;
            // GenerateFigureAndTitle passes m_FigureNum++.
            MigraDocCore.DocumentObjectModel.Paragraph p =
                section.AddParagraph(NordaVexGenRes.FigureTitleWord + " " + number + ". " + title);
            p.Format.Alignment = MigraDocCore.DocumentObjectModel.ParagraphAlignment.Center;
            p.Format.SpaceBefore = "0.5cm";
            p.Format.SpaceAfter = "0.5cm";
            return p;
        }

        /// <summary>
        /// Generates HW pins table
        /// </summary>
        /// <param name="document">Document object</param>
        /// <param name="changed">List of Changed short form strings</param>
        /// <returns>Generated HW pins table</returns>
        private MigraDocCore.DocumentObjectModel.Tables.Table GenerateHWPinsTable(
            MigraDocCore.DocumentObjectModel.Document document, CyDictionary<string, string> changed)
        {
            // The reset-state column is added only for devices that CyDcUtils.IsP35 accepts, and
            // each row below then adds a matching sixth cell.
            bool genResetState = CyDcUtils.IsP35(m_proj.SelectedDevice);
            var colHeaders = new List<ColumnHeaderData>(6);
            colHeaders.Add(new ColumnHeaderData(NordaVexGenRes.PinTableColHeaderNumber, 25));
            colHeaders.Add(new ColumnHeaderData(NordaVexGenRes.PinTableColHeaderPort, 75));
            colHeaders.Add(new ColumnHeaderData(NordaVexGenRes.ColumnHeaderName));
            colHeaders.Add(new ColumnHeaderData(NordaVexGenRes.PinTableColHeaderType, 50));
            colHeaders.Add(new ColumnHeaderData(NordaVexGenRes.PinTableColHeaderDriveMode, 65));
            if (genResetState)
            {
                colHeaders.Add(new ColumnHeaderData(NordaVexGenRes.PinTableColHeaderResetState, 85));
            }
            var colData = new List<string>();

            // Cells are appended row by row into one flat list, one cell per header and in header
            // order.
            foreach (NordaVexPinInfo pin in DSData.PinInfo)
            {
                // Pins flagged as no-connect are left out of this table.
                if (pin.IsNCPin)
                {
                    continue;
                }

                colData.Add(pin.PinNumber.ToString());
                colData.Add(pin.Name);
                // Fixed-function pins show their pin name in the Name column and their function
                // under Type. Other pins show their function and their abbreviated domain.
                colData.Add(pin.IsFixed ? pin.Name : pin.Function);
                // The abbreviation helpers record each shortened string in changed, and the pins
                // section later turns that record into a note under the table.
                colData.Add(pin.IsFixed ? pin.Function : pvt_ModifyConfigurationString(pin.Domain, changed));
                colData.Add(pvt_ModifyUseString(pin.DriveMode, changed));
                if (genResetState)
                {
                    colData.Add(pvt_ModifyResetString(pin.ResetState, changed));
                }
            }

            MigraDocCore.DocumentObjectModel.Tables.Table table = NordaVexTableGenerator.GenerateTable(document, colHeaders,
                colData);
            return table;
        }

        /// <summary>
        /// Generates HW pins table
        /// </summary>
        /// <param name="document">Document object</param>
        /// <param name="changed">List of Changed short form strings</param>
        /// <returns>Generated HW pins table</returns>
        private MigraDocCore.DocumentObjectModel.Tables.Table GenerateHWPortsTable(
            MigraDocCore.DocumentObjectModel.Document document, CyDictionary<string, string> changed)
        {
            // NOTE: P35 TRM: Ports 0 - 3 and 12 - 15 have an additional Reset Drive Mode register that determines the IO behavior after a reset event
            bool genResetState = CyDcUtils.IsP35(m_proj.SelectedDevice);
            // Uses the same columns as the pins table, with Port first. It works on a copy of all
            // pins sorted by the pin type's own ordering and keeps only user-defined pins.
            var colHeaders = new List<ColumnHeaderData>(6);
            colHeaders.Add(new ColumnHeaderData(NordaVexGenRes.PinTableColHeaderPort, 75));
            colHeaders.Add(new ColumnHeaderData(NordaVexGenRes.PinTableColHeaderNumber, 25));
            colHeaders.Add(new ColumnHeaderData(NordaVexGenRes.ColumnHeaderName));
            colHeaders.Add(new ColumnHeaderData(NordaVexGenRes.PinTableColHeaderType, 50));
            colHeaders.Add(new ColumnHeaderData(NordaVexGenRes.PinTableColHeaderDriveMode, 65));
            if (genResetState)
            {
                colHeaders.Add(new ColumnHeaderData(NordaVexGenRes.PinTableColHeaderResetState, 85));
            }
            var pins = new List<NordaVexPinInfo>();
            foreach (var pin in DSData.PinInfo)
            {
                pins.Add(pin);
            }
            pins.Sort();

            var colData = new List<string>();

            foreach (NordaVexPinInfo pin in pins)
            {
                if (pin.IsUserDefined == false)
                {
                    continue;
                }

                colData.Add(pin.Name);
                colData.Add(pin.PinNumber.ToString());
                colData.Add(pin.IsFixed ? pin.Name : pin.Function);
                colData.Add(pin.IsFixed ? pin.Function : pvt_ModifyConfigurationString(pin.Domain, changed));
                colData.Add(pvt_ModifyUseString(pin.DriveMode, changed));
                if (genResetState)
                {
                    colData.Add(pvt_ModifyResetString(pin.ResetState, changed));
                }
            }

            MigraDocCore.DocumentObjectModel.Tables.Table table = NordaVexTableGenerator.GenerateTable(document, colHeaders,
                colData);
            return table;
        }

        /// <summary>
        /// Generates HW pins table
        /// </summary>
        /// <param name="document">Document object</param>
        /// <param name="changed">List of Changed short form strings</param>
        /// <returns>Generated HW pins table</returns>
        private MigraDocCore.DocumentObjectModel.Tables.Table GenerateSWPortsTable(
            MigraDocCore.DocumentObjectModel.Document document, CyDictionary<string, string> changed)
        {
            // NOTE: P35 TRM: Ports 0 - 3 and 12 - 15 have an additional Reset Drive Mode register that determines the IO behavior after a reset event
            bool genResetState = CyDcUtils.IsP35(m_proj.SelectedDevice);
            // The copy is sorted by Function with null functions first, and two nulls compare
            // equal. The string comparison follows the thread culture.
            var pins = new List<NordaVexPinInfo>(DSData.PinInfo);
            pins.Sort((xComp, yComp) =>
            {
                return xComp.Function != null
                    ? yComp.Function != null ? xComp.Function.CompareTo(yComp.Function) : (1)
                    : yComp.Function == null ? 0 : -1;
            });

            var colHeaders = new List<ColumnHeaderData>(4);
            colHeaders.Add(new ColumnHeaderData(NordaVexGenRes.ColumnHeaderName));
            colHeaders.Add(new ColumnHeaderData(NordaVexGenRes.PinTableColHeaderPort, 75));
            colHeaders.Add(new ColumnHeaderData(NordaVexGenRes.PinTableColHeaderType, 50));
            if (genResetState)
            {
                colHeaders.Add(new ColumnHeaderData(NordaVexGenRes.PinTableColHeaderResetState, 90));
            }

            var colData = new List<string>();

            foreach (NordaVexPinInfo pin in pins)
            {
                m_proj.SelectedDevice.PinPackage.GetPin(pin.PinNumber);
                // Skips pins that are not user-defined or are unused. The remaining pins give
                // Function, Name, the abbreviated domain and, optionally, the reset state,
                // matching the Name, Port, Type and Reset State headers.
                if (pin.IsUserDefined == false || pin.IsUnused == true)
                {
                    continue;
                }

                colData.Add(pin.Function);
                colData.Add(pin.Name);
                colData.Add(pvt_ModifyConfigurationString(pin.Domain, changed));
                if (genResetState)
                {
                    colData.Add(pvt_ModifyResetString(pin.ResetState, changed));
                }
            }

            MigraDocCore.DocumentObjectModel.Tables.Table table = NordaVexTableGenerator.GenerateTable(document, colHeaders,
                colData);

            return table;
        }

        /// <summary>
        /// Modifies CY8C28XXX Reset string
        /// </summary>
        /// <param name="str">Reset string</param>
        /// <param name="changed">List of changed strings</param>
        /// <returns>Modified string</returns>
        public static string pvt_ModifyResetString(string str, CyDictionary<string, string> changed)
        {
            // Shortens known phrases. When the text changed and a dictionary is given, it records
            // the abbreviated result mapped to the original, once per distinct result. Example:
            // 'High impedance' becomes 'HiZ', and the pair HiZ to 'High impedance' is added. A
            // later 'Hi-Z' also gives 'HiZ', but that key already exists, so the first original
            // stays.
            string retVal = str;

            str = str.Replace("High impedance", "HiZ");
            str = str.Replace("Hi-Z", "HiZ");
            str = str.Replace("Unbuffered", "Unb");
            str = str.Replace("Buffered", "Buf");

            // changed may be null; in that case only the shortened string is returned.
            if (!retVal.Equals(str) && changed != null)
            {
                if (!changed.ContainsKey(str))
                {
                    changed.Add(str, retVal);
                }
            }
            return str;
        }

        /// <summary>
        /// Modifies CY8C28XXX configuration string
        /// </summary>
        /// <param name="str">Domain string</param>
        /// <param name="changed">List of changed strings</param>
        /// <returns>Modified string</returns>
        public static string pvt_ModifyConfigurationString(string str, CyDictionary<string, string> changed)
        {
            string retVal = str;


            // 'Analog / Digital Output' is replaced before 'Digital Output'. In the other order
            // the text would become 'Analog / Dgtl Out' and the longer phrase would no longer
            // match.
            str = str.Replace("Analog / Digital Output", "A/D Out");
            str = str.Replace("Digital Input", "Dgtl In");
            str = str.Replace("Digital Output", "Dgtl Out");
            str = str.Replace("Digital In/Out", "Dgtl I/O");

            if (!retVal.Equals(str) && changed != null)
            {
                if (!changed.ContainsKey(str))
                {
                    changed.Add(str, retVal);
                }
            }
            return str;
        }

        /// <summary>
        /// Modifies CY8C28XXX Driver String
        /// </summary>
        /// <param name="str">Driver string</param>
        /// <param name="changed">List of changed strings</param>
        /// <returns>Modified string</returns>
        public static string pvt_ModifyUseString(string str, CyDictionary<string, string> changed)
        {
            // Example: 'Open drain, drives low' becomes 'OD, DL'. Replace is case-sensitive, so
            // the separate 'Open Drain' rule only matches that exact capitalisation.
            string retVal = str;

            str = str.Replace("High impedance", "HiZ");
            str = str.Replace("Open drain, drives low", "OD, DL");
            str = str.Replace("Open Drain", "OD");
            str = str.Replace("Resistive", "Res");

            if (!retVal.Equals(str) && changed != null)
            {
                if (!changed.ContainsKey(str))
                {
                    changed.Add(str, retVal);
                }
            }
            return str;
        }

        /// <summary>
        /// Generates device characteristics table.
        /// </summary>
        /// <param name="document">Document object.</param>
        /// <returns>Generated HW Device characteristics table.</returns>
        private MigraDocCore.DocumentObjectModel.Tables.Table GenerateDeviceDataTable(
            MigraDocCore.DocumentObjectModel.Document document)
        {
            // Constant device values, such as the silicon ID, come from GetConstantResources and
            // are appended as the last rows.
            CyDictionary<string, string> constResources = GetConstantResources();

            var colHeaders = new List<ColumnHeaderData>(2);
            colHeaders.Add(new ColumnHeaderData(NordaVexGenRes.ColumnHeaderName));
            colHeaders.Add(new ColumnHeaderData(NordaVexGenRes.ColumnHeaderValue));

            var colData = new List<string>();
            var devChars = DSData.DeviceInfo;
            // The part number and package rows appear only when those strings are non-empty. Later
            // rows are always present except EEPROM, trace buffer and temperature.
            if (!string.IsNullOrEmpty(devChars.PartNumber))
            {
                colData.Add(NordaVexGenRes.DeviceCharacteristicsPartNumber);
                colData.Add(devChars.PartNumber);
            }
            if (!string.IsNullOrEmpty(devChars.PackageName))
            {
                colData.Add(NordaVexGenRes.DeviceCharacteristicsPackageName);
                colData.Add(devChars.PackageName);
            }
            colData.Add(NordaVexGenRes.DeviceCharacteristicsArchitecture);
            colData.Add(devChars.Family);
            colData.Add(NordaVexGenRes.DeviceCharacteristicsFamily);
            colData.Add(devChars.Series);
            colData.Add(NordaVexGenRes.DeviceCharacteristicsCPUSpeed);
            colData.Add(devChars.CpuFrequencyMhz.ToString());
            colData.Add(NordaVexGenRes.DeviceCharacteristicsFlashSize);
            colData.Add(devChars.FlashSizeKB.ToString());
            colData.Add(NordaVexGenRes.DeviceCharacteristicsSRAMSize);
            colData.Add(devChars.SramSizeKB.ToString());

            // The EEPROM and trace buffer rows require the device to list the resource with a
            // non-zero value. The size shown still comes from the design data.
            if (m_proj.SelectedDevice.HasResource(CyDevCatRsc.EEPROM_KB) &&
                m_proj.SelectedDevice.GetResource(CyDevCatRsc.EEPROM_KB).UintValue > 0)
            {
                colData.Add(NordaVexGenRes.DeviceCharacteristicsEEPROMSize);
                colData.Add(devChars.EepromSizeB.ToString());
            }

            if (m_proj.SelectedDevice.HasResource(CyDevCatRsc.TRACEBUFF_KB) &&
                m_proj.SelectedDevice.GetResource(CyDevCatRsc.TRACEBUFF_KB).UintValue > 0)
            {
                colData.Add(NordaVexGenRes.DeviceCharacteristicsTraceBufferSize);
                colData.Add(devChars.TraceBufferSizeKB.ToString());
            }
            colData.Add(NordaVexGenRes.DeviceCharacteristicsVddRange);

            // Voltages are rounded to three decimals. Example: 1.71 and 5.5 give '1.71', the
            // resource range word and '5.5'.
            string minVddaString = System.Math.Round(devChars.MinVddaV, 3).ToString();
            string maxVddaString = System.Math.Round(devChars.MaxVddaV, 3).ToString();
            colData.Add(minVddaString + " " + NordaVexGenRes.TableRangeWordTo + " " + maxVddaString);

            colData.Add(NordaVexGenRes.DeviceCharacteristicsQualificationGrade);
            colData.Add(devChars.QualificationGrade);

            string mintemp = devChars.MinTempC.ToString();
            string maxtemp = devChars.MaxTempC.ToString();

            // The temperature row is left out when the minimum is greater than the maximum.
            if (devChars.MinTempC <= devChars.MaxTempC)
            {
                colData.Add(NordaVexGenRes.DeviceCharacteristicsTempRange);
                colData.Add(mintemp + " " + NordaVexGenRes.TableRangeWordTo + " " + maxtemp);
            }

            foreach (string key in constResources.Keys)
            {
                colData.Add(key);
                colData.Add(constResources[key]);
            }

            MigraDocCore.DocumentObjectModel.Tables.Table table = NordaVexTableGenerator.GenerateTable(document, colHeaders,
                colData);
            return table;
        }

        private MigraDocCore.DocumentObjectModel.Tables.Table GenerateSystemDataTable(
            MigraDocCore.DocumentObjectModel.Document document, CyLinkedList<CyPair<string, string>> cs)
        {
            var colHeaders = new List<ColumnHeaderData>(2);
            colHeaders.Add(new ColumnHeaderData(NordaVexGenRes.ColumnHeaderName));
            colHeaders.Add(new ColumnHeaderData(NordaVexGenRes.ColumnHeaderValue));

            var colData = new List<string>();

            // Each pair becomes one row, with the first item in the name column and the second in
            // the value column.
            foreach (CyPair<string, string> si in cs)
            {
                colData.Add(si.First);
                colData.Add(si.Second);
            }

            MigraDocCore.DocumentObjectModel.Tables.Table table = NordaVexTableGenerator.GenerateTable(document, colHeaders,
                colData);
            return table;
        }

        private static MigraDocCore.DocumentObjectModel.Tables.Table GenerateClocksTable(
            MigraDocCore.DocumentObjectModel.Document document, IEnumerable<NordaVexClockInfo> clks)
        {
            // Works on a copy so the order of the caller's list is not changed.
            var sortedClks = new List<NordaVexClockInfo>();
            foreach (NordaVexClockInfo ci in clks)
            {
                sortedClks.Add(ci);
            }
            // clocks are sorted by enabled, then by nominal frequency, in descending order
            sortedClks.Sort((left, right) =>
            {
                if (left.IsEnabled != right.IsEnabled)
                {
                    return left.IsEnabled ? -1 : 1;
                }
                return CyBasic.CompareDoubles(right.NominalFrequencyMHz, left.NominalFrequencyMHz);
            });

            var colData = new List<string>();
            bool hasEntries = false;
            foreach (NordaVexClockInfo ci in sortedClks)
            {
                colData.Add(ci.Name);
                colData.Add(ci.Domain);
                colData.Add(ci.Source);

                // Desired and nominal frequencies are held in MHz and go through
                // FrequencyDisplayString to get their units.
                colData.Add(FrequencyDisplayString(ci.DesiredFrequencyMHz));
                colData.Add(FrequencyDisplayString(ci.NominalFrequencyMHz));

                // Both accuracies are rounded to three decimals before they are formatted.
                double accMinus = System.Math.Round(ci.AccuracyMinusPct, 3);
                double accPlus = System.Math.Round(ci.AccuracyPlusPct, 3);
                colData.Add(pvt_GenerateAccuracyString(accPlus, accMinus));

                // The last two columns print the booleans with bool.ToString.
                colData.Add(ci.StartAtReset.ToString());
                colData.Add(ci.IsEnabled.ToString());

                hasEntries = true;
            }

            // hasEntries records whether any clock was seen. With none, the method builds no
            // headers and returns null.
            if (hasEntries)
            {
                var colHeaders = new List<ColumnHeaderData>(8);
                colHeaders.Add(new ColumnHeaderData(NordaVexGenRes.ClockTableColHeaderName, 80));
                colHeaders.Add(new ColumnHeaderData(NordaVexGenRes.ClockTableColHeaderDomain, 50));
                colHeaders.Add(new ColumnHeaderData(NordaVexGenRes.ClockTableColHeaderSource, 75));
                colHeaders.Add(new ColumnHeaderData(NordaVexGenRes.ClockTableColHeaderDesFreq, 50));
                colHeaders.Add(new ColumnHeaderData(NordaVexGenRes.ClockTableColHeaderNomFreq, 50));
                colHeaders.Add(new ColumnHeaderData(NordaVexGenRes.ClockTableColHeaderAccuracy, 50));
                colHeaders.Add(new ColumnHeaderData(NordaVexGenRes.ClockTableColHeaderStartAtReset, 35));
                colHeaders.Add(new ColumnHeaderData(NordaVexGenRes.ClockTableColHeaderEnabled, 50));

                MigraDocCore.DocumentObjectModel.Tables.Table table = NordaVexTableGenerator.GenerateTable(document, colHeaders,
                    colData);
                return table;
            }

            return null;
        }

        /// <summary>
        /// The input is in MHz. Values of 1 and above stay in MHz, values from 0.001 up to 1 are
        /// shown in kHz, and smaller non-zero values in Hz, rounded to three decimals. Examples: 24
        /// gives '24 MHz', 0.032768 gives '32.768 kHz' and 0.0005 gives '500 Hz'. Zero gives '?
        /// MHz', and a negative value gets Hz units but still prints '?', because only positive
        /// numbers replace the placeholder.
        /// </summary>
        private static string FrequencyDisplayString(double freq)
        {
            string displayFreq;
            string units = "MHz";
            string freqNum = "?";
            if (freq < 1)
            {
                if (freq >= 0.001)
                {
                    units = "kHz";
                    freq = freq * 1000;
                }
                else if (freq != 0)
                {
                    units = "Hz";
                    freq = freq * 1000 * 1000;
                }
            }
            if (freq > 0)
            {
                freqNum = System.Math.Round(freq, 3).ToString();
            }
            displayFreq = String.Format("{0} {1}", freqNum, units);
            return displayFreq;
        }

        /// <summary>
        /// Formats a clock accuracy as a symmetric or asymmetric percentage string
        /// </summary>
        /// <param name="accPlusPct">Positive accuracy in percent</param>
        /// <param name="accMinusPct">Negative accuracy in percent</param>
        /// <returns>Accuracy string</returns>
        public static string pvt_GenerateAccuracyString(double accPlusPct, double accMinusPct)
        {
            // A difference under 0.01 between the plus value and the absolute minus value counts
            // as symmetric, and the result is the plusMinus character followed by the plus value
            // only; for example, (0.5, 0.5) gives that character and 0.5. Otherwise both values
            // are printed, minus first: (2, 1) gives '-1,+2'.
            if (accPlusPct - System.Math.Abs(accMinusPct) < 0.01)
            {
                char plusMinus = Convert.ToChar(177);
                return plusMinus.ToString() + accPlusPct;
            }
            return "-" + accMinusPct + ",+" + accPlusPct;
        }

        /// <summary>
        /// Builds one row per DMA, in the caller's order, with name, priority and channel. Returns
        /// null when the sequence is empty.
        /// </summary>
        private MigraDocCore.DocumentObjectModel.Tables.Table GenerateDMAsTable(
            MigraDocCore.DocumentObjectModel.Document document, IEnumerable<NordaVexDmaInfo> dmas)
        {
            var colData = new List<string>();
            bool hasEntries = false;

            foreach (NordaVexDmaInfo dmai in dmas)
            {
                colData.Add(dmai.Name);
                colData.Add(dmai.Priority.ToString());
                colData.Add(dmai.ChannelNumber);

                hasEntries = true;
            }

            if (hasEntries)
            {
                var colHeaders = new List<ColumnHeaderData>(3);
                colHeaders.Add(new ColumnHeaderData(NordaVexGenRes.ColumnHeaderName));
                colHeaders.Add(new ColumnHeaderData(NordaVexGenRes.DMATableColHeaderPriority));
                colHeaders.Add(new ColumnHeaderData(NordaVexGenRes.DMATableColHeaderChanNum));

                MigraDocCore.DocumentObjectModel.Tables.Table table = NordaVexTableGenerator.GenerateTable(document, colHeaders,
                    colData);
                return table;
            }

            return null;
        }

        private MigraDocCore.DocumentObjectModel.Tables.Table GenerateInterruptsTable(
            MigraDocCore.DocumentObjectModel.Document document, IEnumerable<NordaVexInterruptInfo> intrs)
        {
            // Only devices that CyDcUtils.IsMxS40 accepts get the deep-sleep column.
            bool genDS = CyDcUtils.IsMxS40(m_proj.SelectedDevice);
            return _GenerateInterruptsTable(document, intrs, genDS);
        }

        /// <summary>
        /// Merges the interrupt entries into one row per interrupt number, with a vector and
        /// priority pair for each usable processor of the selected device. The SortedDictionary
        /// makes the rows come out in ascending interrupt number, whatever order the caller sorted
        /// the entries in.
        /// </summary>
        private MigraDocCore.DocumentObjectModel.Tables.Table _GenerateInterruptsTable(
            MigraDocCore.DocumentObjectModel.Document document, IEnumerable<NordaVexInterruptInfo> intrs, bool genDS)
        {
            var intrsByNum = new SortedDictionary<int, CyIntrTableData>();

            bool hasEntries = false;
            // Processor names come from ToString on each usable processor. They are used both to
            // look up per-row data and to label the headers, so an entry's Processor string must
            // match one of them for its values to show.
            var itrdata = m_proj.SelectedDevice.UsableProcessors;
            var procs = new List<string>();
            foreach (CyDcProcessor p in itrdata)
            {
                procs.Add(p.ToString());
            }

            foreach (var entry in intrs)
            {
                CyIntrTableData iNum;
                string deepSleepCapableIfAny;
                // The first entry for a number creates the row and fixes its name. Later entries
                // with the same number only add their processor's vector and priority.
                if (!intrsByNum.TryGetValue(entry.InterruptNumber, out iNum))
                {
                    iNum = new CyIntrTableData();
                    iNum.Name = entry.Name;
                    iNum.IntrNum = entry.InterruptNumber;

                    // DeepSleepCapable collects the processors for which the entry is capable; for
                    // example, processors A and B both capable give 'A,B'. With none, it stays
                    // empty and is printed as the 'no' resource text.
                    deepSleepCapableIfAny = ((entry.DeepSleepCapable == (int) CyInterruptDSState.Capable)
                        ? entry.Processor
                        : "");
                    iNum.DeepSleepCapable = deepSleepCapableIfAny;
                    iNum.intrData.Add(entry.Processor, new Tuple<int, int>(entry.Vector, entry.Priority));
                    intrsByNum.Add(entry.InterruptNumber, iNum);
                }
                else
                {
                    iNum.intrData.Add(entry.Processor, new Tuple<int, int>(entry.Vector, entry.Priority));

                    deepSleepCapableIfAny = ((entry.DeepSleepCapable == (int) CyInterruptDSState.Capable)
                        ? entry.Processor
                        : "");

                    if (iNum.DeepSleepCapable.Length > 0)
                    {
                        iNum.DeepSleepCapable = string.Format("{0},{1}", iNum.DeepSleepCapable, deepSleepCapableIfAny);
                    }
                    else
                    {
                        iNum.DeepSleepCapable = deepSleepCapableIfAny;
                    }
                }
                hasEntries = true;
            }
            var colData = new List<string>();
            foreach (CyIntrTableData entry in intrsByNum.Values)
            {
                colData.Add(entry.Name);
                colData.Add(entry.IntrNum.ToString());
                // Processors that have no data for this interrupt get two empty cells, so every
                // row has 2 + 2 × processors cells, plus one when genDS is set.
                foreach (string p in procs)
                {
                    // only want to display entries if available
                    string intVec = string.Empty;
                    string intPri = string.Empty;
                    Tuple<int, int> intData;
                    if (entry.intrData.TryGetValue(p, out intData))
                    {
                        int vect = intData.Item1;
                        intVec = vect.ToString();
                        intPri = intData.Item2.ToString();
                    }
                    colData.Add(intVec);
                    colData.Add(intPri);
                }
                if (genDS)
                {
                    colData.Add((entry.DeepSleepCapable.Length > 0)
                        ? entry.DeepSleepCapable
                        : NordaVexGenRes.InterruptTableDeepSleepNo);
                }
            }

            // An input with no entries gives null, and the caller then prints the no-interrupts
            // text instead of a table.
            if (hasEntries)
            {
                // Example: two processors with genDS give 2 + 4 + 1 = 7 headers. With a single
                // processor, the headers are plain Vector and Priority, without a processor
                // prefix.
                var colHeaders = new List<ColumnHeaderData>(3 + (2*procs.Count));
                colHeaders.Add(new ColumnHeaderData(NordaVexGenRes.ColumnHeaderName));
                colHeaders.Add(new ColumnHeaderData(NordaVexGenRes.InterruptTableColHeaderIntrNum));

                bool bHasSingleDest = procs.Count == 1;
                foreach (string p in procs)
                {
                    string prcHdr = bHasSingleDest
                        ? NordaVexGenRes.InterruptTableColHeaderVector
                        : string.Format("{0} {1}", p, NordaVexGenRes.InterruptTableColHeaderVector);
                    colHeaders.Add(new ColumnHeaderData(prcHdr));
                    prcHdr = bHasSingleDest
                        ? NordaVexGenRes.InterruptTableColHeaderPriority
                        : string.Format("{0} {1}", p, NordaVexGenRes.InterruptTableColHeaderPriority);
                    colHeaders.Add(new ColumnHeaderData(prcHdr));
                }
                if (genDS)
                {
                    colHeaders.Add(new ColumnHeaderData(NordaVexGenRes.InterruptTableColHeaderDeepSleep, 80));
                }


                MigraDocCore.DocumentObjectModel.Tables.Table table = NordaVexTableGenerator.GenerateTable(document, colHeaders,
                    colData);
                return table;
            }

            return null;
        }

        /// <summary>
        /// Generates Flash Security table
        /// </summary>
        /// <param name="document">Document object</param>
        /// <returns>Generated flash security table</returns>
        private MigraDocCore.DocumentObjectModel.Tables.Table GenerateFlashSecurityTable(
            MigraDocCore.DocumentObjectModel.Document document)
        {
            MigraDocCore.DocumentObjectModel.Tables.Table table = null;
            CyLinkedList<NordaVexSystemInfo.ProtectionData> data = DSData.SystemInfo.Protection;

            // Without a protection list there is no table, and the flash chapter prints the
            // no-protection text instead.
            if (data != null)
            {
                var colHeaders = new List<ColumnHeaderData>(3);
                colHeaders.Add(new ColumnHeaderData(NordaVexGenRes.FlashTableStartAddress, 50));
                colHeaders.Add(new ColumnHeaderData(NordaVexGenRes.FlashTableEndAddress, 50));
                colHeaders.Add(new ColumnHeaderData(NordaVexGenRes.FlashTableProtectionLevel, 100));

                var colData = new List<string>();

                foreach (NordaVexSystemInfo.ProtectionData di in data)
                {
                    uint startAddr = di.StartAddress;
                    colData.Add("0x" + startAddr.ToString("X"));
                    // The end address is start + size − 1; for example, start 0x100 with size 0x80
                    // gives 0x17F. Addresses are uppercase hex without padding.
                    colData.Add("0x" + (startAddr + di.Size - 1).ToString("X"));
                    colData.Add(di.ProtectionLevel);
                }

                table = NordaVexTableGenerator.GenerateTable(document, colHeaders, colData);
            }

            return table;
        }

        /// <summary>
        /// Generates bullet list
        /// </summary>
        /// <param name="section">Section to add bullet list</param>
        /// <param name="items">List of string entries</param>
        private void GenerateBulletList(MigraDocCore.DocumentObjectModel.Section sect, List<string> items)
        {
            // Builds a flat list. The first item starts a new list and the rest continue it, so
            // each call gives one unbroken run of first-level bullets.
            for (int i = 0; i < items.Count; i++)
            {
                var list = new MigraDocCore.DocumentObjectModel.ListInfo();
                list.ContinuePreviousList = (i > 0);
                list.ListType = MigraDocCore.DocumentObjectModel.ListType.BulletList1;
                MigraDocCore.DocumentObjectModel.Paragraph p = sect.AddParagraph(items[i]);
                p.Style = "MyBulletList";
                p.Format.ListInfo = list;
            }
        }

        /// <summary>
        /// Generates bullet list
        /// </summary>
        /// <param name="section">Section to add bullet list</param>
        /// <param name="items">List of string entries</param>
        private void GenerateBulletList(MigraDocCore.DocumentObjectModel.Section sect, List<object> items)
        {
            GenerateBulletListInternal(sect, items, 0);
        }


        /// <summary>
        /// Generates bullet list
        /// </summary>
        /// <param name="section">Section to add bullet list</param>
        /// <param name="items">List of string entries</param>
        private void GenerateBulletListInternal(MigraDocCore.DocumentObjectModel.Section sect, List<object> items,
            int level)
        {
            // Each item is expected to be a string, a ready-made Paragraph, or a nested
            // List<object> that recurses one level deeper. Levels 0, 1 and 2 map to bullet types
            // 1, 2 and 3 and to the styles MyBulletList, MyBulletList2 and MyBulletList3.
            for (int i = 0; i < items.Count; i++)
            {
                var list = new MigraDocCore.DocumentObjectModel.ListInfo();
                // The first item at each level starts a list. After a nested list returns, the
                // next outer item has i > 0 and continues the outer list.
                list.ContinuePreviousList = (i > 0);

                MigraDocCore.DocumentObjectModel.ListType type = MigraDocCore.DocumentObjectModel.ListType.BulletList1;

                if (level == 1)
                {
                    type = MigraDocCore.DocumentObjectModel.ListType.BulletList2;
                }
                else if (level == 2)
                {
                    type = MigraDocCore.DocumentObjectModel.ListType.BulletList3;
                }

                list.ListType = type;

                var l = items[i] as List<object>;
                if (l != null)
                {
                    // A nested list adds no paragraph of its own; its items appear straight after
                    // the preceding item, one level deeper.
                    GenerateBulletListInternal(sect, l, level + 1);
                }
                else
                {
                    var s = items[i] as string;
                    var p = items[i] as MigraDocCore.DocumentObjectModel.Paragraph;
                    MigraDocCore.DocumentObjectModel.Paragraph mdp = null;
                    if (s != null)
                    {
                        mdp = sect.AddParagraph(s);
                    }
                    else if (p != null)
                    {
                        // Paragraphs are cloned before insertion, so the caller's Paragraph
                        // objects, usually built with hyperlinks, are not placed in the section
                        // themselves.
                        mdp = p.Clone();
                        sect.Add(mdp);
                    }
                    // Any level above 1 uses the third bullet style.
                    if (level == 0)
                    {
                        mdp.Style = "MyBulletList";
                    }
                    else if (level == 1)
                    {
                        mdp.Style = "MyBulletList2";
                    }
                    else
                    {
                        mdp.Style = "MyBulletList3";
                    }
                    mdp.Format.ListInfo = list;
                }
            }
        }

        /// <summary>
        /// Walks a tree of strings depth first: each node becomes a paragraph, and its children
        /// follow at the next level. Levels 0 to 2 get bullet types and styles 1 to 3; deeper nodes
        /// fall back to the first-level look.
        /// </summary>
        private void GenerateBulletListInternal(MigraDocCore.DocumentObjectModel.Section sect,
            IList<CyDcDataSheetInfo.Tree<string>> items, int level)
        {
            for (int i = 0; i < items.Count; i++)
            {
                var list = new MigraDocCore.DocumentObjectModel.ListInfo();
                list.ContinuePreviousList = (i > 0);

                CyDcDataSheetInfo.Tree<string> item = items[i];
                MigraDocCore.DocumentObjectModel.Paragraph p = sect.AddParagraph(item.Value);

                p.Format.ListInfo = list;
                switch (level)
                {
                    case 0:
                        list.ListType = MigraDocCore.DocumentObjectModel.ListType.BulletList1;
                        p.Style = "MyBulletList";

                        break;
                    case 1:
                        list.ListType = MigraDocCore.DocumentObjectModel.ListType.BulletList2;
                        p.Style = "MyBulletList2";
                        break;
                    case 2:
                        list.ListType = MigraDocCore.DocumentObjectModel.ListType.BulletList3;
                        p.Style = "MyBulletList3";
                        break;
                    default:
                        list.ListType = MigraDocCore.DocumentObjectModel.ListType.BulletList1;
                        p.Style = "MyBulletList";
                        break;
                }

                // Nodes with null or empty Children end the recursion.
                if ((item.Children != null) && (item.Children.Count > 0))
                {
                    GenerateBulletListInternal(sect, item.Children, level + 1);
                }
            }
        }



        #endregion

        #endregion private method

        #region internal method

        #region Schematic and pin layout images

        /// <summary>
        /// Finds the top schematic file, either through the project's best-fit lookup when a
        /// project is loaded or from a fixed path under the project folder otherwise. It then asks
        /// SchematicImageProvider to render the requested sheets into images. A missing file
        /// returns an error naming the path, before the provider is called.
        /// </summary>
        private CyErr GenerateSchematicImages(CyPrjMgmtProjectPrivoNoExe proj,
            Dictionary<int, string> sheetIndexes,
            Dictionary<int, Image> images)
        {
            // Ask for the schematic images from the design workspace
            string schFilePath = null;
            if (proj != null)
            {
                // Use bestFit behavior to find schematic sheet file
                schFilePath = proj.GetBestFitFileForTopComponent(CyComponentRepTypeEnums.SCHEMATIC);
            }
            else
            {
                // For the case we generate datasheet from command line (for PrivoNo3/4/5LP)
                schFilePath = Path.Combine(ProjFolderPath, CyPrjMgmtResource.TopDesign);
                // Without a project, the path is the project folder, then a folder named after the
                // TopDesign resource, then a file with that name plus '.cysch'.
                schFilePath = Path.Combine(schFilePath, CyPrjMgmtResource.TopDesign + ".cysch");
            }

            if (!File.Exists(schFilePath))
            {
                return new CyErr("Could not locate schematic file: " + schFilePath);
            }
            // sheetIndexes and images are passed straight through; the caller checks afterwards
            // that one image came back for each requested sheet.
            return SchematicImageProvider.GetImages(schFilePath, sheetIndexes, images);
        }

        /// <summary>
        /// Returns null when there is no project and therefore no DWR manager; GeneratePinsSection
        /// turns that into an error.
        /// </summary>
        private CyCanvas GeneratePinLayoutImage()
        {
            if (DWRMgr != null)
            {
                return PinLayoutImageProvider.GetImage(DWRMgr);
            }
            return null;
        }

        #endregion

        #region Chapter generation routines

        /// <summary>
        /// Adds the caption first, then the image, then one blank paragraph. The caption uses the
        /// current figure number and advances it, so intro text formatted with m_FigureNum just
        /// before this call names the same figure. The width is fixed and the aspect lock lets the
        /// height follow.
        /// </summary>
        private MigraDocCore.DocumentObjectModel.Shapes.Image GenerateFigureAndTitle(MigraDocCore.DocumentObjectModel.Document document,
            string imagePath, string figureTitle, MigraDocCore.DocumentObjectModel.Unit width)
        {
            // first add the caption
            MigraDocCore.DocumentObjectModel.Section lastSection = document.LastSection;
            GenerateFigureTitle(lastSection, m_FigureNum++, figureTitle);

            // add the image
            MigraDocCore.DocumentObjectModel.Shapes.Image image = document.LastSection.AddImage(ImageFromFile(imagePath));
            image.Tag = figureTitle;
            image.LockAspectRatio = true;
            image.Width = width;
            image.Left = MigraDocCore.DocumentObjectModel.Shapes.ShapePosition.Center;
            GenerateExtraSpace(document.LastSection);
            return image;
        }

        /// <summary>
        /// The only chapter that restarts page numbering. It writes the device overview text and
        /// bullets, the block diagram, a paragraph linking the device datasheet and the reference
        /// manual, and then the device characteristics and resource usage tables. Each table is
        /// introduced by a sentence citing the number its caption will get.
        /// </summary>
        private void GenerateOverviewSection(MigraDocCore.DocumentObjectModel.Document document)
        {
            DefineContentChapter(document, NordaVexGenRes.SectionTitleOverview, true);

            string name = DSData.DeviceInfo.Series;
            string family = DSData.DeviceInfo.Family;

            // The root value of the overview tree becomes the opening paragraph, and its children
            // become the bullet list below it.
            CyDcDataSheetInfo.Tree<string> overview = m_proj.SelectedDevice.DeviceParams.DatasheetInfo.Overview;
            MigraDocCore.DocumentObjectModel.Paragraph p = document.LastSection.AddParagraph(overview.Value);
            p.Format.SpaceAfter = "0.5cm";

            // closingLine1 is formatted with the figure number before GenerateFigureAndTitle uses
            // and advances it, so it cites the block diagram figure.
            string closingLine1 = string.Format(NordaVexGenRes.OverviewClosingLine1, m_FigureNum);
            string closingLine2 = string.Format(NordaVexGenRes.OverviewClosingLine2, family);
            GenerateBulletListInternal(document.LastSection, overview.Children, 0);

            GenerateExtraSpace(document.LastSection);

            string blockdiagramimg = m_proj.SelectedDevice.MarketingSeries.BlockDiagramImagePath;
            // Devices without a block diagram path get the bundled no-image picture.
            if (String.IsNullOrEmpty(blockdiagramimg))
            {
                blockdiagramimg = ImagePathNoImageFile;
            }

            // This paragraph is added before the figure, so it sits above the diagram in the
            // document, even though the links are appended to it after the figure is built.
            p = document.LastSection.AddParagraph(closingLine1);

            MigraDocCore.DocumentObjectModel.PageSetup pageSetup = document.DefaultPageSetup;
            // The printable width is the page width minus the left and right margins, so the block
            // diagram spans the text area.
            MigraDocCore.DocumentObjectModel.Unit width = pageSetup.PageWidth - pageSetup.LeftMargin - pageSetup.RightMargin;
            GenerateFigureAndTitle(document, blockdiagramimg, name + " " + NordaVexGenRes.FigureTitleBlockDiagram, width);

            string trmUrl = m_proj.SelectedDevice.DeviceParams.DatasheetInfo.TrmUrl;

            NordaVexDeviceInfo devInfo = DSData.DeviceInfo;

            // GenerateHyperlink falls back to underlined plain text when a link is empty, so a
            // device without a datasheet link still shows its name.
            GenerateHyperlink(p, devInfo.DatasheetGoLink, name);
            p.AddFormattedText(closingLine2);

            GenerateHyperlink(p, trmUrl, family + " " + NordaVexGenRes.TRMName);
            p.AddFormattedText(".");

            p.Format.SpaceBefore = "0.5cm";
            p.Format.SpaceAfter = "0.5cm";


            // The tables start on a page of their own, after the block diagram.
            GeneratePageBreak(document.LastSection);

            // The intro cites m_TableNum before GenerateTableTitle advances it, so it names the
            // table that follows.
            string st = string.Format(NordaVexGenRes.OverviewDeviceTableIntro, m_TableNum);
            p = document.LastSection.AddParagraph(st);
            p.Format.SpaceAfter = "0.5cm";

            MigraDocCore.DocumentObjectModel.Tables.Table devTable = GenerateDeviceDataTable(document);

            if (devTable != null)
            {
                GenerateTableTitle(document.LastSection, m_TableNum++, NordaVexGenRes.TableTitleDeviceCharacteristics);
                document.LastSection.Add(devTable);
                GenerateExtraSpace(document.LastSection, 2);
            }
            st = string.Format(NordaVexGenRes.DeviceDataTableClockNote1, m_proj.SelectedDevice.DeviceParams.DatasheetInfo.BusClockName);
            p = document.LastSection.AddParagraph(st);

            // The link points at the System Clocks section heading, which the clocks chapter adds
            // only when the design has system clocks.
            GenerateBookmark(p, NordaVexGenRes.SystemClocksLabel, NordaVexGenRes.SystemClocksLabel);
            p.AddText(NordaVexGenRes.DeviceDataTableClockNote2);
            p.Format.SpaceAfter = "0.5cm";

            st = String.Format(NordaVexGenRes.OverviewResourceTableIntro, m_TableNum);
            p = document.LastSection.AddParagraph(st);
            p.Format.SpaceAfter = "0.5cm";

            MigraDocCore.DocumentObjectModel.Tables.Table resTable = GenerateDeviceResourcesTable(document);

            if (resTable != null)
            {
                GenerateTableTitle(document.LastSection, m_TableNum++, NordaVexGenRes.TableTitleDeviceResources);
                document.LastSection.Add(resTable);
            }
        }

        /// <summary>
        /// Generates device resources table.
        /// </summary>
        /// <param name="doc">Document object.</param>
        /// <returns>Generated device resources table.</returns>
        private MigraDocCore.DocumentObjectModel.Tables.Table GenerateDeviceResourcesTable(
            MigraDocCore.DocumentObjectModel.Document doc)
        {
            // The table has five columns: name, in use, free, total count and percent used. The
            // values already arrive as strings.
            var colHeaders = new List<ColumnHeaderData>(3);
            colHeaders.Add(new ColumnHeaderData(NordaVexGenRes.OverviewTableResourceName));
            colHeaders.Add(new ColumnHeaderData(NordaVexGenRes.OverviewTableResourceInUseColHeader));
            colHeaders.Add(new ColumnHeaderData(NordaVexGenRes.OverviewTableResourceFreeColHeader));
            colHeaders.Add(new ColumnHeaderData(NordaVexGenRes.OverviewTableResourceCountColHeader));
            colHeaders.Add(new ColumnHeaderData(NordaVexGenRes.OverviewTableResourceInUsePercentColHeader));

            var colData = new List<string>();

            CyVector<CyDatasheetResourceUsage> rscUsage = DSData.SystemInfo.ResourceUsage;

            foreach (CyDatasheetResourceUsage resourceUsage in rscUsage)
            {
                // Depth sets the number of leading spaces; for example, depth 2 puts two spaces
                // before the name, which shows nesting inside the single name column.
                string indent = new string(' ', resourceUsage.Depth);

                colData.Add(indent + resourceUsage.DisplayName);
                colData.Add(resourceUsage.Used);
                colData.Add(resourceUsage.Free);
                colData.Add(resourceUsage.Max);
                colData.Add(resourceUsage.PercentUsed);
            }

            // This call passes right alignment to the table generator; the other tables use the
            // generator's default.
            MigraDocCore.DocumentObjectModel.Tables.Table table = NordaVexTableGenerator.GenerateTable(doc, colHeaders, colData,
                MigraDocCore.DocumentObjectModel.ParagraphAlignment.Right);
            return table;
        }

        /// <summary>
        /// Without a DWR manager there is no device to ask, so the device table gets no constant
        /// rows.
        /// </summary>
        private CyDictionary<string, string> GetConstantResources()
        {
            CyDictionary<string, string> constResources = null;
            if (DWRMgr != null)
            {
                ICyDcDevice device = DWRMgr.SelectedDevice;
                constResources = GetConstantResources(device);
            }
            else
            {
                constResources = new CyDictionary<string, string>();
            }

            return constResources;
        }

        /// <summary>
        /// Collects constant device values shown in the device table; here that is only the silicon
        /// ID resource, keyed by its display name. IsSupportedDevice calls the same method, so both
        /// agree on what is present.
        /// </summary>
        private static CyDictionary<string, string> GetConstantResources(ICyDcDevice device)
        {
            var constResources = new CyDictionary<string, string>();
            if (device.HasResource(CyDevCatRsc.SILICONID))
            {
                CyDcResource res = device.GetResource(CyDevCatRsc.SILICONID);
                string name = res.DisplayName;
                string value = res.StringValue;
                constResources.Add(name, value);
            }
            return constResources;
        }

        /// <summary>
        /// Builds the pins chapter: a pin layout figure, then the hardware pins, hardware ports and
        /// software pins tables, each followed by a bullet list of the abbreviations used in it. A
        /// missing pin layout image does not stop the chapter; the error is returned at the end,
        /// and GeneratePdfSharp decides whether it is fatal.
        /// </summary>
        private CyErr GeneratePinsSection(MigraDocCore.DocumentObjectModel.Document document)
        {
            CyErr err = CyErr.Ok;
            DefineContentChapter(document, NordaVexGenRes.SectionTitlePins, false);

            // The intro cites m_FigureNum before the figure call advances it.
            string st = string.Format(NordaVexGenRes.PinsSectionLayoutIntro, m_FigureNum);
            MigraDocCore.DocumentObjectModel.Paragraph p = document.LastSection.AddParagraph(st);
            p.Format.SpaceAfter = "0.5cm";

            string dsGenFolder = GetDSGenTempFolderPath(ProjFolderPath);
            string imgPath = Path.Combine(dsGenFolder, DSGEN_PIN_IMAGE_NAME);

            // A null canvas here means there is no project or DWR manager to draw the pin layout
            // from.
            CyCanvas image = GeneratePinLayoutImage();
            if (image != null)
            {
                // Convert the pin layout diagram into an image file for inclusion in the datasheet
                Metafile img = image.GenerateMetafile(Color.White, false);
                MigraDocCore.DocumentObjectModel.Unit width;
                // Landscape diagrams get 5 inches and others 4. ResizeImage then renders at 200
                // pixels per inch, so 5 inches gives 1000 pixels of width.
                if (img.Width > img.Height)
                {
                    width = new MigraDocCore.DocumentObjectModel.Unit(5, MigraDocCore.DocumentObjectModel.UnitType.Inch);
                }
                else
                {
                    width = new MigraDocCore.DocumentObjectModel.Unit(4, MigraDocCore.DocumentObjectModel.UnitType.Inch);
                }
                // The image is saved into the temp folder under a fixed name, in the format held
                // by m_figureFormat, which is PNG for RTF output.
                Image resized = ResizeImage(img, width);
                resized.Save(imgPath, m_figureFormat);
                GenerateFigureAndTitle(document, imgPath, NordaVexGenRes.FigureTitlePinLayout, width);
                image.Dispose();
            }
            else
            {
                // Chapter generation continues with the tables; only this error value records the
                // missing image.
                err = new CyErr("Could not fetch pin layout diagram");
            }

            GeneratePageBreak(document.LastSection);

            DefineContentSection(document, NordaVexGenRes.PinsSectionHWPinsTable);
            // The table number is captured before GenerateTableTitle advances m_TableNum, so both
            // the intro and the abbreviation note cite this table.
            int tableNum = m_TableNum;
            st = string.Format(NordaVexGenRes.PinsSectionHWTableIntro, tableNum);
            p = document.LastSection.AddParagraph(st);
            p.Format.SpaceAfter = "0.5cm";

            // A shared abbreviation record. The table helpers add abbreviated-to-original pairs,
            // and the record is cleared before each table so each note lists only that table's
            // abbreviations.
            var tableData = new CyDictionary<string, string>();


            MigraDocCore.DocumentObjectModel.Tables.Table tableMigra = GenerateHWPinsTable(document, tableData);

            MigraDocCore.DocumentObjectModel.Paragraph tableTitle = GenerateTableTitle(document.LastSection, m_TableNum++,
                NordaVexGenRes.TableTitleDeviceHWPins);
            tableTitle.Format.SpaceAfter = "0.5cm";
            document.LastSection.Add(tableMigra);


            GenerateExtraSpace(document.LastSection);

            // Example: one pin whose drive mode is 'High impedance' gives a note bullet 'HiZ =
            // High impedance'.
            if (tableData.Keys.Count > 0)
            {
                st = string.Format(NordaVexGenRes.PinsSectionTableAbbrevs, tableNum);
                p = document.LastSection.AddParagraph(st);

                var abbrevs = new List<string>();
                foreach (string item in tableData.Keys)
                {
                    string val = tableData[item];

                    abbrevs.Add(item + " = " + val);
                }

                GenerateBulletList(document.LastSection, abbrevs);
            }

            GeneratePageBreak(document.LastSection);


            DefineContentSection(document, NordaVexGenRes.PinsSectionHWPortsTable);

            tableNum = m_TableNum;
            st = string.Format(NordaVexGenRes.PinsSectionHWPortsTableIntro, tableNum);
            p = document.LastSection.AddParagraph(st);
            p.Format.SpaceAfter = "0.5cm";

            // Cleared so the ports table's note does not repeat the pins table's abbreviations.
            tableData.Clear();
            tableMigra = GenerateHWPortsTable(document, tableData);

            tableTitle = GenerateTableTitle(document.LastSection, m_TableNum++, NordaVexGenRes.TableTitleDeviceHWPorts);
            tableTitle.Format.SpaceAfter = "0.5cm";
            document.LastSection.Add(tableMigra);


            GenerateExtraSpace(document.LastSection);

            if (tableData.Keys.Count > 0)
            {
                st = string.Format(NordaVexGenRes.PinsSectionTableAbbrevs, tableNum);
                p = document.LastSection.AddParagraph(st);

                var abbrevs = new List<string>();
                foreach (string item in tableData.Keys)
                {
                    string val = tableData[item];

                    abbrevs.Add(item + " = " + val);
                }

                GenerateBulletList(document.LastSection, abbrevs);
            }

            GeneratePageBreak(document.LastSection);

            DefineContentSection(document, NordaVexGenRes.PinsSectionSWPortsTable);

            tableNum = m_TableNum;
            tableData.Clear();
            tableMigra = GenerateSWPortsTable(document, tableData);

            // A row count above 1 is taken to mean the table has rows besides the first. Otherwise
            // only the empty-table text is written, and no caption number is used.
            if (tableMigra.Rows.Count > 1)
            {
                st = String.Format(NordaVexGenRes.PinsSectionSWTableIntro, tableNum);
                p = document.LastSection.AddParagraph(st);
                p.Format.SpaceAfter = "0.5cm";

                tableTitle = GenerateTableTitle(document.LastSection, m_TableNum++,
                    NordaVexGenRes.TableTitleDeviceSWPins);
                tableTitle.Format.SpaceAfter = "0.5cm";
                document.LastSection.Add(tableMigra);

                GenerateExtraSpace(document.LastSection);
            }
            else
            {
                p = document.LastSection.AddParagraph(NordaVexGenRes.PinsTableSWSectionIntroEmpty);
                p.Format.SpaceAfter = "0.5cm";
            }

            if (tableData.Keys.Count > 0)
            {
                st = string.Format(NordaVexGenRes.PinsSectionTableAbbrevs, tableNum);
                p = document.LastSection.AddParagraph(st);

                var abbrevs = new List<string>();
                foreach (string item in tableData.Keys)
                {
                    string val = tableData[item];

                    abbrevs.Add(item + " = " + val);
                }

                GenerateBulletList(document.LastSection, abbrevs);
            }

            // FM devices skip the other-resources bullets in this chapter.
            if (!CyDcUtils.IsFM(m_proj.SelectedDevice))
            {
                p = document.LastSection.AddParagraph(NordaVexGenRes.PinsSectionOtherResources);
                p.Format.SpaceBefore = "0.5cm";

                var bullets = new List<object>();

                // Paragraphs built here are not in the section yet; GenerateBulletList clones them
                // into it.
                p = new MigraDocCore.DocumentObjectModel.Paragraph();
                p.Add(new MigraDocCore.DocumentObjectModel.Text(NordaVexGenRes.PinsSectionOtherResource1));
                GenerateHyperlink(p, SRG_URL, NordaVexGenRes.SRGName);
                bullets.Add(p);
                var subList = new List<object>();
                subList.Add(NordaVexGenRes.PinsSectionOtherResource1A);
                bullets.Add(subList);

                p = new MigraDocCore.DocumentObjectModel.Paragraph();
                p.Add(new MigraDocCore.DocumentObjectModel.Text(NordaVexGenRes.PinsSectionOtherResource2));
                GenerateHyperlink(p, PINS_URL, NordaVexGenRes.PinsSectionCyPinsCompDatasheet);
                bullets.Add(p);
                GenerateBulletList(document.LastSection, bullets);
            }


            return err;
        }

        #region Image GUI-Drawing helpers

        /// <summary>
        /// The target width is the width in inches × 200 pixels, the height follows the same ratio,
        /// and both are rounded up. Example: 5 inches on an 800 × 600 image gives 1000 × 750. The
        /// result is a new Bitmap.
        /// </summary>
        private Image ResizeImage(Image image, MigraDocCore.DocumentObjectModel.Unit width)
        {
            double newWidth = width.Inch*200;
            double ratio = newWidth/image.Width;
            double newHeight = ratio*image.Height;
            var newSize = new Size((int) Math.Ceiling(newWidth), (int) Math.Ceiling(newHeight));
            return new Bitmap(image, newSize);
        }

        #endregion

        /// <summary>
        /// Skipped entirely for FM devices, so those datasheets use no chapter number for flash.
        /// </summary>
        private void GenerateFlashSection(MigraDocCore.DocumentObjectModel.Document document)
        {
            if (CyDcUtils.IsFM(m_proj.SelectedDevice))
            {
                return;
            }
            DefineContentChapter(document, NordaVexGenRes.SectionTitleFlash, false);

            // m_archName is the device family set by pvt_SetDSData.
            string st = string.Format(NordaVexGenRes.FlashSectionIntroduction, m_archName);
            MigraDocCore.DocumentObjectModel.Paragraph p = document.LastSection.AddParagraph(st);
            p.Format.SpaceAfter = "0.5cm";

            MigraDocCore.DocumentObjectModel.Tables.Table flashTable = GenerateFlashSecurityTable(document);

            if (flashTable != null)
            {
                st = String.Format(NordaVexGenRes.FlashSectionIntroduction2, m_TableNum);
                p = document.LastSection.AddParagraph(st);

                GenerateTableTitle(document.LastSection, m_TableNum++, NordaVexGenRes.TableTitleDeviceFlashSettings);
                document.LastSection.Add(flashTable);

                GenerateExtraSpace(document.LastSection);

                // The row size comes from the device parameters, not from the design data.
                uint flashRowSizeBytes = m_proj.SelectedDevice.DeviceParams.FlashRowSizeBytes;
                st = string.Format(NordaVexGenRes.FlashTableComment1, flashRowSizeBytes.ToString());
                document.LastSection.AddParagraph(st);

                var protectionLevelsString = new List<string>();
                // Lists the names of every protection level the device supports, not only those
                // used in the design.
                foreach (CyFlashProtectionLevel level in m_proj.SelectedDevice.DeviceParams.FlashProtection.Keys)
                {
                    protectionLevelsString.Add(CyDcUtils.GetFlashSecurityName(level));
                }
                GenerateBulletList(document.LastSection, protectionLevelsString);
            }
            else
            {
                document.LastSection.AddParagraph(NordaVexGenRes.FlashSectionNoProtection);
            }

            p = document.LastSection.AddParagraph(NordaVexGenRes.FlashSectionOtherResources);
            p.Format.SpaceBefore = "0.5cm";

            var bullets = new List<object>();

            p = new MigraDocCore.DocumentObjectModel.Paragraph();
            p.Add(new MigraDocCore.DocumentObjectModel.Text(NordaVexGenRes.FlashSectionOtherResource1));
            GenerateHyperlink(p, m_proj.SelectedDevice.DeviceParams.DatasheetInfo.TrmUrl, m_archName + " " + NordaVexGenRes.TRMName);
            bullets.Add(p);
            p = new MigraDocCore.DocumentObjectModel.Paragraph();
            p.Add(new MigraDocCore.DocumentObjectModel.Text(NordaVexGenRes.FlashSectionOtherResource2));
            GenerateHyperlink(p, SRG_URL, NordaVexGenRes.SRGName);
            bullets.Add(p);

            // The API routine names under the second bullet depend on whether the device is P35.
            var bulletList = new List<object>();
            if (CyDcUtils.IsP35(m_proj.SelectedDevice))
            {
                bulletList.Add("CyWrite API routines");
                bulletList.Add("CyFlash API routines");
            }
            else
            {
                bulletList.Add("CySysFlash API routines");
            }
            bullets.Add(bulletList);
            GenerateBulletList(document.LastSection, bullets);
        }

        /// <summary>
        /// Written only when the design has bootloader or bootloadable data. It shows a memory-map
        /// figure for one or two applications, then a bootloader table and/or a bootloadable table;
        /// a bootloadable also gets a second table describing the bootloader it targets.
        /// </summary>
        private void GenerateBootloaderSection(MigraDocCore.DocumentObjectModel.Document document)
        {
            if (DSData.BootloaderInfo == null && DSData.BootloadableInfo == null)
            {
                return;
            }

            DefineContentChapter(document, NordaVexGenRes.SectionTitleBootloaderAndBootloadable, false);
            string st = string.Format(NordaVexGenRes.BootloaderMemoryMapImageIntro, m_FigureNum);
            MigraDocCore.DocumentObjectModel.Paragraph p = document.LastSection.AddParagraph(st);
            p.Format.SpaceAfter = "0.5cm";

            // A design with only a bootloader gets an extra explanatory paragraph.
            if (DSData.BootloadableInfo == null)
            {
                p = document.LastSection.AddParagraph(NordaVexGenRes.BootloaderOnlyMessage);
                p.Format.SpaceAfter = "0.5cm";
            }

            // multiApps is 2 only for a bootloadable whose bootloader supports multiple
            // applications. It picks the figure, the singular or plural section title, and whether
            // the second start and end addresses are listed.
            int multiApps = 1;
            if (DSData.BootloadableInfo != null)
            {
                multiApps = DSData.BootloadableInfo.BootloaderMultiApp ? 2 : 1;
            }
            string bootImage = multiApps == 1 ? ImagePathBootloaderApp1 : ImagePathBootloaderApp2;
            var width = new MigraDocCore.DocumentObjectModel.Unit(3, MigraDocCore.DocumentObjectModel.UnitType.Inch);
            GenerateFigureAndTitle(document, bootImage, NordaVexGenRes.BootloaderMemoryMapImageTitle, width);

            var colHeaders = new List<ColumnHeaderData>(2);
            colHeaders.Add(new ColumnHeaderData(NordaVexGenRes.ColumnHeaderName));
            colHeaders.Add(new ColumnHeaderData(NordaVexGenRes.ColumnHeaderValue));

            if (DSData.BootloaderInfo != null)
            {
                DefineContentSection(document, NordaVexGenRes.SectionTitleBootloader);
                NordaVexBootloaderInfo bdata = DSData.BootloaderInfo;
                var blcolData = new List<string>();
                blcolData.Add(NordaVexGenRes.BootloaderTableEntryChecksumType);
                blcolData.Add(bdata.ChecksumType);
                blcolData.Add(NordaVexGenRes.BootloaderTableEntrySupportsMultiple);
                blcolData.Add(bdata.MultiApp.ToString());
                blcolData.Add(NordaVexGenRes.BootloaderTableEntryVersion);
                // Versions are written as four-digit uppercase hex; for example, 258 gives 0x0102.
                // The bootloader start address is written as the fixed text 0x0.
                blcolData.Add("0x" + bdata.Version.ToString("X4"));
                blcolData.Add(NordaVexGenRes.BootloaderTableEntryStartAddress);
                blcolData.Add("0x0");
                blcolData.Add(NordaVexGenRes.BootloaderTableEntryCommsComp);
                blcolData.Add(bdata.CommunicationComponent);

                MigraDocCore.DocumentObjectModel.Tables.Table blTable = NordaVexTableGenerator.GenerateTable(document, colHeaders,
                    blcolData);
                GenerateTableTitle(document.LastSection, m_TableNum++,
                    NordaVexGenRes.TableTitleDeviceBootloaderSettings);
                document.LastSection.Add(blTable);
                GenerateExtraSpace(document.LastSection);
            }

            if (DSData.BootloadableInfo != null)
            {
                string bootloadableTitle = multiApps > 1
                    ? NordaVexGenRes.SectionTitleBootloadables
                    : NordaVexGenRes.SectionTitleBootloadable;
                DefineContentSection(document, bootloadableTitle);
                NordaVexBootloadableInfo bdata = DSData.BootloadableInfo;

                var blcolData = new List<string>();
                blcolData.Add(NordaVexGenRes.BootloaderTableEntryVersion);
                blcolData.Add("0x" + bdata.Version.ToString("X4"));
                blcolData.Add(NordaVexGenRes.BootloadableTableEntryID);
                blcolData.Add("0x" + bdata.ID.ToString("X4"));
                blcolData.Add(NordaVexGenRes.BootloadableTableEntryCustomID);
                blcolData.Add("0x" + bdata.CustomID.ToString("X"));
                blcolData.Add(NordaVexGenRes.BootloadableTableEntryStartAddress1);
                blcolData.Add("0x" + bdata.StartAddresses[0].ToString("X"));
                blcolData.Add(NordaVexGenRes.BootloadableTableEntryEndAddress1);
                blcolData.Add("0x" + bdata.EndAddresses[0].ToString("X"));
                // The second address pair is read only in the two-application case, so
                // StartAddresses and EndAddresses must hold two entries then.
                if (multiApps == 2)
                {
                    blcolData.Add(NordaVexGenRes.BootloadableTableEntryStartAddress2);
                    blcolData.Add("0x" + bdata.StartAddresses[1].ToString("X"));
                    blcolData.Add(NordaVexGenRes.BootloadableTableEntryEndAddress2);
                    blcolData.Add("0x" + bdata.EndAddresses[1].ToString("X"));
                }
                blcolData.Add(NordaVexGenRes.BootloadableTableEntryUserSpecifiedStartAddress);
                blcolData.Add(bdata.UserSpecifiedStartAddress.ToString());

                MigraDocCore.DocumentObjectModel.Tables.Table blTable = NordaVexTableGenerator.GenerateTable(document, colHeaders,
                    blcolData);
                GenerateTableTitle(document.LastSection, m_TableNum++,
                    NordaVexGenRes.TableTitleDeviceBootloadableSettings);
                document.LastSection.Add(blTable);
                GenerateExtraSpace(document.LastSection);

                // Include own Bootloader data as well
                DefineContentSection(document, NordaVexGenRes.SectionTitleBootloader);
                var cdata = new List<string>();
                cdata.Add(NordaVexGenRes.BootloaderTableEntryChecksumType);
                cdata.Add(bdata.BootloaderChecksumType);
                cdata.Add(NordaVexGenRes.BootloaderTableEntrySupportsMultiple);
                cdata.Add(bdata.BootloaderMultiApp.ToString());
                cdata.Add(NordaVexGenRes.BootloaderTableEntryVersion);
                cdata.Add("0x" + bdata.BootloaderVersion.ToString("X4"));
                cdata.Add(NordaVexGenRes.BootloaderTableEntryStartAddress);
                cdata.Add("0x0");
                cdata.Add(NordaVexGenRes.BootloaderTableEntryEndAddress);
                // The end row shows BootloaderSize in hex.
                cdata.Add("0x" + bdata.BootloaderSize.ToString("X"));

                MigraDocCore.DocumentObjectModel.Tables.Table blTable2 = NordaVexTableGenerator.GenerateTable(document, colHeaders,
                    cdata);
                GenerateTableTitle(document.LastSection, m_TableNum++,
                    NordaVexGenRes.TableTitleDeviceBootloaderSettings);
                document.LastSection.Add(blTable2);
            }

            p = document.LastSection.AddParagraph(NordaVexGenRes.BootloaderSectionOtherResources);
            p.Format.SpaceBefore = "0.5cm";

            var bullets = new List<object>();

            p = new MigraDocCore.DocumentObjectModel.Paragraph();
            p.Add(new MigraDocCore.DocumentObjectModel.Text(NordaVexGenRes.BootloaderSectionOtherResource1));
            GenerateHyperlink(p, SRG_URL, NordaVexGenRes.SRGName);
            bullets.Add(p);
            p = new MigraDocCore.DocumentObjectModel.Paragraph();
            p.AddText(NordaVexGenRes.DatasheetForText);
            GenerateHyperlink(p, BTLDR_URL, NordaVexGenRes.BootloaderSectionOtherResource2);
            bullets.Add(p);

            GenerateBulletList(document.LastSection, bullets);
        }

        /// <summary>
        /// Rebuilds a component type string as the base name, a space and the bracketed version,
        /// both taken from CyCompName's parsing.
        /// </summary>
        public static string pvt_SplitComponentNameString(string typeAndVersion)
        {
            var compName = new CyCompName(typeAndVersion);
            return compName.BaseName + " " + compName.BracketedVersion;
        }

        /// <summary>
        /// Writes one section per schematic sheet, each with its image and a bulleted list of
        /// instances, and fills m_compDict by grouping instances by type and version, then by name,
        /// for GenerateComponentsSection. An error while fetching images returns early and leaves
        /// the chapter with only its heading and intro.
        /// </summary>
        private CyErr GenerateSchematicsSection(MigraDocCore.DocumentObjectModel.Document document)
        {
            DefineContentChapter(document, NordaVexGenRes.SectionTitleDesignContents, false);
            MigraDocCore.DocumentObjectModel.Section lastSection = document.LastSection;

            // count the pages
            int totalPages = 0;
            foreach (NordaVexSchematicPageInfo page in DSData.PeripheralInfo)
            {
                totalPages++;
            }

            // write the intro
            string st;
            // Example: 3 sheets give the plural intro with 3 inserted; 0 and 1 sheets use their
            // own fixed texts.
            switch (totalPages)
            {
                case 0:
                    st = NordaVexGenRes.SchematicSectionNoPagesIntro;
                    break;
                case 1:
                    st = NordaVexGenRes.SchematicSectionPageIntro;
                    break;
                default:
                    st = String.Format(NordaVexGenRes.SchematicSectionPagesIntro, totalPages);
                    break;
            }
            MigraDocCore.DocumentObjectModel.Paragraph p = document.LastSection.AddParagraph(st);
            p.Format.SpaceAfter = "0.5cm";

            // Fetch the schematic page images
            string dsGenFolder = GetDSGenTempFolderPath(ProjFolderPath);

            // Generate the peripheral info pages
            var images = new Dictionary<int, Image>();
            var sheetIndexes = new Dictionary<int, string>();
            foreach (NordaVexSchematicPageInfo page in DSData.PeripheralInfo)
            {
                // Only the keys matter. Each sheet index is requested once, so duplicate indexes
                // collapse into one request.
                sheetIndexes[page.SheetIndex] = null;
            }

            // Get the images
            CyErr err = GenerateSchematicImages(m_proj, sheetIndexes, images);
            if (err.IsNotOk)
            {
                return err;
            }

            // Fails when the provider returned a different number of images than the number of
            // distinct sheets requested; the message gives both counts.
            if (images.Count != sheetIndexes.Count)
            {
                return new CyErr("Design didn't return all the schematic page images ({0} of {1} returned).",
                    images.Count,
                    sheetIndexes.Count);
            }

            // Insert the images and process the rest of info
            int pageNum = 0;
            foreach (NordaVexSchematicPageInfo page in DSData.PeripheralInfo)
            {
                // Every sheet after the first starts on a new page.
                if (pageNum > 0)
                {
                    GeneratePageBreak(document.LastSection);
                }

                DefineContentSection(document, NordaVexGenRes.SectionTitleSchematicSheet + page.Name);
                // Generate the image file
                string imageName = String.Format(DSGEN_SCHEMATIC_SHEET_IMAGE_NAME, pageNum);
                string filePath = Path.Combine(dsGenFolder, imageName);
                // Resize the schematic image and save it for inclusion in the datasheet
                Image image = images[page.SheetIndex];

                // Convert the peripheral info page into an image and insert it into the datasheet
                MigraDocCore.DocumentObjectModel.PageSetup pageSetup = document.DefaultPageSetup;
                MigraDocCore.DocumentObjectModel.Unit width;
                // Portrait sheets are scaled so that the height comes to 6 inches: width = 6 /
                // (height / width). For example, 1100 × 1700 pixels gives about 3.88 inches.
                // Landscape or square sheets take the full printable width.
                if (image.Height > image.Width)
                {
                    double widthRatio = image.Height/(double) image.Width;
                    width = new MigraDocCore.DocumentObjectModel.Unit(6/widthRatio, MigraDocCore.DocumentObjectModel.UnitType.Inch);
                }
                else
                {
                    width = pageSetup.PageWidth - pageSetup.LeftMargin - pageSetup.RightMargin;
                }
                Image resized = ResizeImage(image, width);
                resized.Save(filePath, m_figureFormat);

                string fullFigureTitleString = NordaVexGenRes.SchematicSheetImageTitle + page.Name;
                GenerateFigureAndTitle(document, filePath, fullFigureTitleString, width);

                // Sort by name
                var list = new List<NordaVexComponentInfo>();
                foreach (NordaVexComponentInfo ci in page.Components)
                {
                    list.Add(ci);
                }

                // Instances are sorted by name with null names first, the same rule as in the
                // software ports table.
                list.Sort((xComp, yComp) =>
                {
                    return xComp.Name != null
                        ? yComp.Name != null ? xComp.Name.CompareTo(yComp.Name) : (1)
                        : yComp.Name == null ? 0 : -1;
                });

                var bullets = new List<object>();
                foreach (NordaVexComponentInfo ci in list)
                {
                    p = new MigraDocCore.DocumentObjectModel.Paragraph();
                    p.AddText(NordaVexGenRes.InstanceText);
                    // Each bullet links to the instance's subsection bookmark, named through
                    // ComponentSectionName, which GenerateComponentsSection creates later in the
                    // document.
                    GenerateBookmark(p, ComponentSectionName(ci.Name), ci.Name);
                    p.AddFormattedText(" (" + NordaVexGenRes.ComponentInfoInstanceTypeEntry + ci.TypeAndVersion + ")");
                    bullets.Add(p);
                    // to put into component sections later
                    if (m_compDict.ContainsKey(ci.TypeAndVersion))
                    {
                        // Instances are grouped by their type-and-version string and then keyed by
                        // instance name.
                        CyDictionary<string, NordaVexComponentInfo> d = m_compDict[ci.TypeAndVersion];
                        d.Add(ci.Name, ci);
                    }
                    else
                    {
                        var newCDict = new CyDictionary<string, NordaVexComponentInfo>();
                        newCDict.Add(ci.Name, ci);
                        m_compDict.Add(ci.TypeAndVersion, newCDict);
                    }
                }

                // lastSection is the chapter's section. DefineContentSection adds no sections, so
                // it still equals document.LastSection here.
                if (list.Count > 0)
                {
                    lastSection.AddParagraph(NordaVexGenRes.SchematicSheetIntro);
                    GenerateBulletList(lastSection, bullets);
                }

                pageNum++;
            }
            return CyErr.Ok;
        }

        /// <summary>
        /// Builds both the subsection title and the bookmark name for an instance, so the link in
        /// the schematics chapter and the heading in the components chapter match.
        /// </summary>
        private string ComponentSectionName(string compName)
        {
            return NordaVexGenRes.ComponentInfoInstanceNameEntry + compName;
        }

        /// <summary>
        /// Needs m_compDict as filled by GenerateSchematicsSection; with no components the whole
        /// chapter is left out. Types are sorted, then the instances within each type, and each
        /// instance gets a subsection with its description, type, datasheet link and a parameter
        /// table.
        /// </summary>
        private void GenerateComponentsSection(MigraDocCore.DocumentObjectModel.Document document)
        {
            var comps = new List<string>(m_compDict.Keys);
            if (comps.Count == 0)
            {
                return;
            }
            // Type keys sort with the default string comparison, so sections follow
            // type-and-version order.
            comps.Sort();
            DefineContentChapter(document, NordaVexGenRes.SectionTitleComponents, false);
            MigraDocCore.DocumentObjectModel.Section lastSection = document.LastSection;

            var colHeaders = new List<ColumnHeaderData>(3);
            colHeaders.Add(new ColumnHeaderData(NordaVexGenRes.ColumnHeaderParamName));
            colHeaders.Add(new ColumnHeaderData(NordaVexGenRes.ColumnHeaderValue));
            colHeaders.Add(new ColumnHeaderData(NordaVexGenRes.ColumnHeaderDescription));

            foreach (string typeNameFull in comps)
            {
                string compTypeName = pvt_SplitComponentNameString(typeNameFull);
                DefineContentSection(document, NordaVexGenRes.ComponentInfoComponentType + compTypeName);

                CyDictionary<string, NordaVexComponentInfo> compInstances = m_compDict[typeNameFull];
                var keys = new List<string>(compInstances.Keys);
                keys.Sort();

                // determine what component param filter we should go with.
                // most of them will just be the display everything filter
                string name = compTypeName;
                // Keeps the text before the first space, which is the base name without the
                // bracketed version, to pick a parameter filter; for example, 'X [v]' gives 'X'.
                if (name.Contains(" "))
                {
                    name = name.Substring(0, name.IndexOf(" "));
                }

                INordaVexGenCompParamFilter paramFilter = NordaVexGenCompParamFilterFactory.GetParamFilterForComponent(name);

                // incr/decrement instead of keeping count
                int num = keys.Count;
                // num counts down to 0 at the last instance of this type. That last instance gets
                // no trailing blank paragraph and no spacing after its note.
                foreach (string inst in keys)
                {
                    num--;
                    DefineContentSubSection(document, ComponentSectionName(inst));
                    NordaVexComponentInfo ci = compInstances[inst];
                    MigraDocCore.DocumentObjectModel.Paragraph p =
                        lastSection.AddParagraph(NordaVexGenRes.ComponentInfoDescription + (string.IsNullOrEmpty(ci.Description)
                            ? ""
                            : ci.Description));
                    p.Format.Font.Bold = true;
                    p =
                        lastSection.AddParagraph(NordaVexGenRes.ComponentInfoInstanceType + compTypeName);
                    p.Format.Font.Bold = true;

                    p = new MigraDocCore.DocumentObjectModel.Paragraph();
                    p.Add(new MigraDocCore.DocumentObjectModel.Text(NordaVexGenRes.ComponentInfoDatasheet));
                    // Url is trimmed, so a link made only of whitespace counts as empty and gets
                    // the not-available text.
                    string link = ci.Url.Trim();
                    if (!String.IsNullOrEmpty(link))
                    {
                        GenerateHyperlink(p, link, NordaVexGenRes.ComponentInfoDatasheetEntry + name);
                    }
                    else
                    {
                        p.Add(new MigraDocCore.DocumentObjectModel.Text(NordaVexGenRes.ComponentInfoDatasheetEntryNA));
                    }
                    lastSection.Add(p);
                    p.Format.Font.Bold = true;

                    // Filters that need the values receive the full parameter set before any
                    // IsParamDisplayed call.
                    if (paramFilter.RequiresValues())
                    {
                        paramFilter.ValueSet(ci.ParameterSettings);
                    }

                    bool suppressAPIs = false;

                    // fill a vector of strings for generating table
                    var tableData = new List<string>();
                    // The parameters are copied and sorted with their type's own ordering before
                    // they fill the table.
                    List<NordaVexParamInfo> paramInfo = new List<NordaVexParamInfo>(ci.ParameterSettings);
                    paramInfo.Sort();
                    foreach (NordaVexParamInfo pi in paramInfo)
                    {
                        bool wasDisplayed = false;
                        // A parameter is listed when the filter shows it and its value does not
                        // start with XML_PARAM_MARKER; XML values are kept out of the table.
                        if ((wasDisplayed = paramFilter.IsParamDisplayed(pi.Name, pi.Value)) == true &&
                            pi.Value.StartsWith(XML_PARAM_MARKER) == false)
                        {
                            tableData.Add(pi.DisplayName);
                            tableData.Add(pi.Value);
                            tableData.Add(pi.Description);
                        }
                        // The suppress-API flag only requires the parameter to pass the filter;
                        // its name is checked, not its value.
                        if (wasDisplayed && pi.Name.Equals(SUPPRESS_API_PARAM))
                        {
                            suppressAPIs = true;
                        }
                    }
                    if (tableData.Count > 0)
                    {
                        // generate param table
                        MigraDocCore.DocumentObjectModel.Tables.Table compTable =
                            NordaVexTableGenerator.GenerateTable(document, colHeaders, tableData);
                        GenerateTableTitle(lastSection, m_TableNum++,
                            NordaVexGenRes.TableTitleComponentParams + ci.Name);
                        document.LastSection.Add(compTable);
                        // The blank space after the table is skipped for the last instance and
                        // when the suppress-API note follows.
                        if ((num != 0) && !suppressAPIs)
                        {
                            GenerateExtraSpace(document.LastSection);
                        }
                        if (suppressAPIs)
                        {
                            string comment = string.Format(
                                NordaVexGenRes.ComponentParameterSuppressAPIComment,
                                SUPPRESS_API_PARAM);
                            MigraDocCore.DocumentObjectModel.Paragraph comment1 =
                                document.LastSection.AddParagraph(comment);
                            if (num != 0)
                            {
                                comment1.Format.SpaceAfter = "0.5cm";
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Builds the other-resources chapter for non-FM devices as a nested bullet list of
        /// strings, linked paragraphs and sublists. P35 devices get an extra item, and PrivoNo5
        /// devices get an extra third-level entry under it.
        /// </summary>
        private void GenerateOtherResourcesSection_PrivoNo(MigraDocCore.DocumentObjectModel.Document document)
        {
            CyDcDataSheetInfo datasheetInfo = m_proj.SelectedDevice.DeviceParams.DatasheetInfo;
            DefineContentChapter(document, NordaVexGenRes.SectionTitleOtherResources, false);
            MigraDocCore.DocumentObjectModel.Paragraph p = document.LastSection.AddParagraph(
                NordaVexGenRes.OtherResourcesSectionIntro);
            p.Format.SpaceAfter = "0.5cm";

            var bullets = new List<object>();

            // Bulleted Item #1
            p = new MigraDocCore.DocumentObjectModel.Paragraph();
            p.Add(new MigraDocCore.DocumentObjectModel.Text(NordaVexGenRes.OtherResourcesList1));
            GenerateHyperlink(p, SRG_URL, NordaVexGenRes.SRGName);
            bullets.Add(p);
            // A sublist placed right after an item appears as second-level bullets under that
            // item.
            var subList = new List<object>();
            subList.Add(NordaVexGenRes.OtherResourcesSubList1Entry1);
            subList.Add(NordaVexGenRes.OtherResourcesSubList1Entry2);
            subList.Add(NordaVexGenRes.OtherResourcesSubList1Entry3);
            subList.Add(NordaVexGenRes.OtherResourcesSubList1Entry4);
            subList.Add(NordaVexGenRes.OtherResourcesSubList1Entry5);
            bullets.Add(subList);
            bullets.Add(NordaVexGenRes.OtherResourcesList2);

            // add sub bullets
            subList = new List<object>();
            p = new MigraDocCore.DocumentObjectModel.Paragraph();
            string st = string.Format(NordaVexGenRes.OtherResourcesSubList2Entry1, m_archName);
            p.Add(new MigraDocCore.DocumentObjectModel.Text(st));
            GenerateHyperlink(p, datasheetInfo.TrmUrlRegisters, m_archName + " " + NordaVexGenRes.RegTRMName);
            subList.Add(p);
            p = new MigraDocCore.DocumentObjectModel.Paragraph();
            p.Add(new MigraDocCore.DocumentObjectModel.Text(NordaVexGenRes.OtherResourcesSubList2Entry2));
            GenerateHyperlink(p, SRG_URL, NordaVexGenRes.SRGName);
            subList.Add(p);
            // A list inside a sublist becomes a run of third-level bullets.
            var subsubList = new List<object>();
            subsubList.Add(NordaVexGenRes.OtherResourcesSubList2BEntry1);
            subsubList.Add(NordaVexGenRes.OtherResourcesSubList2BEntry2);
            subList.Add(subsubList);
            bullets.Add(subList);

            // Bulleted Item #3
            p = new MigraDocCore.DocumentObjectModel.Paragraph();
            p.Add(new MigraDocCore.DocumentObjectModel.Text(NordaVexGenRes.OtherResourcesList3));
            GenerateHyperlink(p, SRG_URL, NordaVexGenRes.SRGName);
            bullets.Add(p);
            subList = new List<object>();
            subList.Add(NordaVexGenRes.OtherResourcesSubList3Entry1);
            subList.Add(NordaVexGenRes.OtherResourcesSubList3Entry2);
            subList.Add(NordaVexGenRes.OtherResourcesSubList3Entry3);
            bullets.Add(subList);

            bullets.Add(NordaVexGenRes.OtherResourcesList4);

            // add sub bullets
            subList = new List<object>();
            p = new MigraDocCore.DocumentObjectModel.Paragraph();
            p.Add(new MigraDocCore.DocumentObjectModel.Text(NordaVexGenRes.OtherResourcesSubList4Entry1));
            GenerateHyperlink(p, datasheetInfo.TrmUrl, m_archName + " " + NordaVexGenRes.TRMName);
            subList.Add(p);
            p = new MigraDocCore.DocumentObjectModel.Paragraph();
            p.Add(new MigraDocCore.DocumentObjectModel.Text(NordaVexGenRes.OtherResourcesSubList4Entry2));
            GenerateHyperlink(p, datasheetInfo.TrmUrl, m_archName + " " + NordaVexGenRes.TRMName);
            subList.Add(p);
            p = new MigraDocCore.DocumentObjectModel.Paragraph();
            p.Add(new MigraDocCore.DocumentObjectModel.Text(NordaVexGenRes.OtherResourcesSubList4Entry3));
            GenerateHyperlink(p, SRG_URL, NordaVexGenRes.SRGName);
            subList.Add(p);
            subsubList = new List<object>();
            subsubList.Add(NordaVexGenRes.OtherResourcesSubList4BEntry1);
            subList.Add(subsubList);
            bullets.Add(subList);

            // Bulleted Item #5
            p = new MigraDocCore.DocumentObjectModel.Paragraph();
            p.Add(new MigraDocCore.DocumentObjectModel.Text(NordaVexGenRes.OtherResourcesList5));
            GenerateHyperlink(p, SRG_URL, NordaVexGenRes.SRGName);
            bullets.Add(p);
            subList = new List<object>();
            subList.Add(NordaVexGenRes.OtherResourcesSubList5Entry1);
            bullets.Add(subList);

            if (CyDcUtils.IsP35(m_proj.SelectedDevice))
            {
                bullets.Add(NordaVexGenRes.OtherResourcesList6);
                subList = new List<object>();
                p = new MigraDocCore.DocumentObjectModel.Paragraph();
                p.Add(new MigraDocCore.DocumentObjectModel.Text(NordaVexGenRes.OtherResourcesSubList6Entry1));
                GenerateHyperlink(p, datasheetInfo.TrmUrl, m_archName + " " + NordaVexGenRes.TRMName);
                subList.Add(p);
                p = new MigraDocCore.DocumentObjectModel.Paragraph();
                p.Add(new MigraDocCore.DocumentObjectModel.Text(NordaVexGenRes.OtherResourcesSubList6Entry2));
                GenerateHyperlink(p, SRG_URL, NordaVexGenRes.SRGName);
                subList.Add(p);

                if (CyDcUtils.IsPrivoNo5(m_proj.SelectedDevice))
                {
                    subsubList = new List<object>();
                    subsubList.Add(NordaVexGenRes.OtherResourcesSubList6BEntry1);
                    subList.Add(subsubList);
                }
                bullets.Add(subList);
            }

            GenerateBulletList(document.LastSection, bullets);
        }

        /// <summary>
        /// A shorter other-resources list for FM devices, ending with a PDL link item.
        /// </summary>
        private void GenerateOtherResourcesSection_FM(MigraDocCore.DocumentObjectModel.Document document)
        {
            CyDcDataSheetInfo datasheetInfo = m_proj.SelectedDevice.DeviceParams.DatasheetInfo;
            DefineContentChapter(document, NordaVexGenRes.SectionTitleOtherResources, false);
            MigraDocCore.DocumentObjectModel.Paragraph p = document.LastSection.AddParagraph(
                NordaVexGenRes.OtherResourcesSectionIntro);
            p.Format.SpaceAfter = "0.5cm";

            var bullets = new List<object>();

            bullets.Add(NordaVexGenRes.OtherResourcesList2);

            // add sub bullets
            var subList = new List<object>();
            p = new MigraDocCore.DocumentObjectModel.Paragraph();
            string st = string.Format(NordaVexGenRes.OtherResourcesSubList2Entry1, m_archName);
            p.Add(new MigraDocCore.DocumentObjectModel.Text(st));
            GenerateHyperlink(p, datasheetInfo.TrmUrlRegisters, m_archName + " " + NordaVexGenRes.RegTRMName);
            subList.Add(p);
            bullets.Add(subList);

            bullets.Add(NordaVexGenRes.OtherResourcesList4);

            // add sub bullets
            subList = new List<object>();
            p = new MigraDocCore.DocumentObjectModel.Paragraph();
            p.Add(new MigraDocCore.DocumentObjectModel.Text(NordaVexGenRes.OtherResourcesSubList4Entry2));
            GenerateHyperlink(p, datasheetInfo.TrmUrl, m_archName + " " + NordaVexGenRes.TRMName);
            subList.Add(p);
            bullets.Add(subList);

            // Bulleted Item #5
            bullets.Add(NordaVexGenRes.OtherResourcesList7);
            subList = new List<object>();
            p = new MigraDocCore.DocumentObjectModel.Paragraph();
            p.Add(new MigraDocCore.DocumentObjectModel.Text(NordaVexGenRes.OtherResourcesSubList7Entry1));
            GenerateHyperlink(p, datasheetInfo.PDLUrl, NordaVexGenRes.OtherResourcesSubList7Entry1B);
            subList.Add(p);
            bullets.Add(subList);

            GenerateBulletList(document.LastSection, bullets);
        }

        /// <summary>
        /// Chooses the variant by device kind; both variants start a new chapter.
        /// </summary>
        private void GenerateOtherResourcesSection(MigraDocCore.DocumentObjectModel.Document document)
        {
            if (CyDcUtils.IsFM(m_proj.SelectedDevice))
            {
                GenerateOtherResourcesSection_FM(document);
                return;
            }
            GenerateOtherResourcesSection_PrivoNo(document);
        }

        /// <summary>
        /// Builds the clock chapter: overview bullets and the system clock figure, then tables for
        /// system, design-wide and local clocks, each only when that group is non-empty, then
        /// resource bullets for non-FM devices.
        /// </summary>
        private void GenerateClocksSection(MigraDocCore.DocumentObjectModel.Document document)
        {
            DefineContentChapter(document, NordaVexGenRes.SectionTitleClocks, false);

            document.LastSection.AddParagraph(NordaVexGenRes.ClockSectionOverviewLine1);

            CyDcDataSheetInfo.Tree<string> clockInfo = m_proj.SelectedDevice.DeviceParams.DatasheetInfo.ClockInfo;
            GenerateBulletListInternal(document.LastSection, clockInfo.Children, 0);

            GenerateExtraSpace(document.LastSection, 2);

            string systemImage = m_proj.SelectedDevice.DeviceParams.DatasheetInfo.SystemClockImagePath;
            var width = new MigraDocCore.DocumentObjectModel.Unit(4, MigraDocCore.DocumentObjectModel.UnitType.Inch);
            GenerateFigureAndTitle(document, systemImage, NordaVexGenRes.FigureTitleClockConfig,
                width);

            GeneratePageBreak(document.LastSection);

            IEnumerable<NordaVexClockInfo> clks = DSData.ClockInfo;

            var systemClks = new List<NordaVexClockInfo>();
            var designWideClks = new List<NordaVexClockInfo>();
            var localClks = new List<NordaVexClockInfo>();

            // Clocks are grouped by exact, case-sensitive type strings; a clock with any other
            // type appears in no table.
            foreach (var clk in clks)
            {
                string type = clk.Type;

                if (type.Equals("system"))
                {
                    systemClks.Add(clk);
                }
                else if (type.Equals("designwide"))
                {
                    designWideClks.Add(clk);
                }
                else if (type.Equals("local"))
                {
                    localClks.Add(clk);
                }
            }

            if (systemClks.Count > 0)
            {
                DefineContentSection(document, NordaVexGenRes.SystemClocksLabel);
                // The intro cites the table number before the caption advances it.
                string intro = string.Format(NordaVexGenRes.ProjectHasSystemClocks, m_TableNum);
                MigraDocCore.DocumentObjectModel.Paragraph p = document.LastSection.AddParagraph(intro);
                p.Format.SpaceAfter = "0.5cm";
                GenerateTableTitle(document.LastSection, m_TableNum++, NordaVexGenRes.SystemClocksLabel);
                MigraDocCore.DocumentObjectModel.Tables.Table table = GenerateClocksTable(document, systemClks);
                // GenerateClocksTable returns null only when it sees no clocks, which the Count
                // check above rules out.
                document.LastSection.Add(table);
                GenerateExtraSpace(document.LastSection);
            }

            // The shared section heading and the local clock figure appear once when either
            // design-wide or local clocks exist. The figure reuses the 4 inch width.
            if ((designWideClks.Count > 0) || (localClks.Count > 0))
            {
                DefineContentSection(document, NordaVexGenRes.DesignWideAndLocalClocksLabel);
                MigraDocCore.DocumentObjectModel.Paragraph p =
                    document.LastSection.AddParagraph(NordaVexGenRes.DesignWideAndLocalClocksInfo);
                p.Format.SpaceAfter = "0.5cm";

                string localImage = m_proj.SelectedDevice.DeviceParams.DatasheetInfo.LocalClockImagePath;
                GenerateFigureAndTitle(document, localImage, NordaVexGenRes.FigureTitleLocalClockConfig, width);
            }

            if (designWideClks.Count > 0)
            {
                string str = String.Format(NordaVexGenRes.ProjectHasDesignWideClocks, m_TableNum);
                MigraDocCore.DocumentObjectModel.Paragraph p = document.LastSection.AddParagraph(str);
                p.Format.SpaceAfter = "0.5cm";
                GenerateTableTitle(document.LastSection, m_TableNum++, NordaVexGenRes.DesignWideClocksLabel);
                MigraDocCore.DocumentObjectModel.Tables.Table table = GenerateClocksTable(document, designWideClks);
                document.LastSection.Add(table);
                GenerateExtraSpace(document.LastSection);
            }

            if (localClks.Count > 0)
            {
                string str = string.Format(NordaVexGenRes.ProjectHasLocalClocks, m_TableNum);
                MigraDocCore.DocumentObjectModel.Paragraph p = document.LastSection.AddParagraph(str);
                p.Format.SpaceAfter = "0.5cm";
                GenerateTableTitle(document.LastSection, m_TableNum++, NordaVexGenRes.LocalClocksLabel);
                MigraDocCore.DocumentObjectModel.Tables.Table table = GenerateClocksTable(document, localClks);
                document.LastSection.Add(table);
                GenerateExtraSpace(document.LastSection);
            }

            // FM devices stop here, without the resource bullets.
            if (CyDcUtils.IsFM(m_proj.SelectedDevice))
            {
                return;
            }
            document.LastSection.AddParagraph(NordaVexGenRes.ClockSectionOtherResources);

            var bullets = new List<object>();

            MigraDocCore.DocumentObjectModel.Paragraph p1 = new MigraDocCore.DocumentObjectModel.Paragraph();
            p1.Add(new MigraDocCore.DocumentObjectModel.Text(NordaVexGenRes.ClockSectionOtherResource1));
            GenerateHyperlink(p1, m_proj.SelectedDevice.DeviceParams.DatasheetInfo.TrmUrl, m_archName + " " + NordaVexGenRes.TRMName);
            bullets.Add(p1);
            p1 = new MigraDocCore.DocumentObjectModel.Paragraph();
            p1.Add(new MigraDocCore.DocumentObjectModel.Text(NordaVexGenRes.ClockSectionOtherResource2));
            GenerateHyperlink(p1, SRG_URL, NordaVexGenRes.SRGName);
            bullets.Add(p1);
            var subList = new List<object>();

            if (CyDcUtils.IsP35(m_proj.SelectedDevice))
            {
                subList.Add("CyPLL API routines");
                subList.Add("CyIMO API routines");
                subList.Add("CyILO API routines");
                subList.Add("CyMaster API routines");
                subList.Add("CyXTAL API routines");
            }
            else
            {
                subList.Add("CySysClkImo API routines");
                subList.Add("CySysClkIlo API routines");
                // Each optional PLL1, PLL0, DPLL, ECO or WCO flag set on the device adds its own
                // API routine bullet.
                if ((m_proj.SelectedDevice.DeviceParams.OptionalClocks & CyOptionalClocks.PLL1) > 0)
                {
                    subList.Add("CySysClkPll1 API routines");
                }
                if ((m_proj.SelectedDevice.DeviceParams.OptionalClocks & CyOptionalClocks.PLL0) > 0)
                {
                    subList.Add("CySysClkPll0 API routines");
                }
                if ((m_proj.SelectedDevice.DeviceParams.OptionalClocks & CyOptionalClocks.DPLL) > 0)
                {
                    subList.Add("CySysClkDpll API routines");
                }
                if ((m_proj.SelectedDevice.DeviceParams.OptionalClocks & CyOptionalClocks.ECO) > 0)
                {
                    subList.Add("CySysClkEco API routines");
                }
                if ((m_proj.SelectedDevice.DeviceParams.OptionalClocks & CyOptionalClocks.WCO) > 0)
                {
                    subList.Add("CySysClkWco API routines");
                }
                subList.Add("CySysClkWrite API routines");
            }

            bullets.Add(subList);

            GenerateBulletList(document.LastSection, bullets);
        }

        /// <summary>
        /// Adds up to three sections: configuration, debug settings and operating conditions, each
        /// only when its list has entries. If all three are empty, the chapter keeps only its
        /// heading.
        /// </summary>
        private void GenerateSystemResourcesSection(MigraDocCore.DocumentObjectModel.Document document)
        {
            DefineContentChapter(document, NordaVexGenRes.SectionTitleSystemSettings, false);
            MigraDocCore.DocumentObjectModel.Section lastSection = document.LastSection;

            CyLinkedList<CyPair<string, string>> csl = DSData.SystemInfo.ConfigurationSettings;

            // The table is built before the section heading is added; it is inserted after the
            // caption, so the order in the document is heading, caption, table.
            MigraDocCore.DocumentObjectModel.Tables.Table configTable = csl.Count > 0
                ? GenerateSystemDataTable(document, csl)
                : null;

            if (configTable != null)
            {
                DefineContentSection(document, NordaVexGenRes.SectionTitleSystemConfiguration);
                GenerateTableTitle(lastSection, m_TableNum++, NordaVexGenRes.TableTitleSystemConfiguration);
                lastSection.Add(configTable);
                GenerateExtraSpace(document.LastSection, 2);
            }

            CyLinkedList<CyPair<string, string>> dsl = DSData.SystemInfo.DebugSettings;

            MigraDocCore.DocumentObjectModel.Tables.Table debugTable = dsl.Count > 0
                ? GenerateSystemDataTable(document, dsl)
                : null;

            if (debugTable != null)
            {
                DefineContentSection(document, NordaVexGenRes.SectionTitleSystemDebugSettings);
                GenerateTableTitle(lastSection, m_TableNum++, NordaVexGenRes.TableTitleSystemDebugSettings);

                lastSection.Add(debugTable);
                GenerateExtraSpace(document.LastSection, 2);
            }

            CyLinkedList<CyPair<string, string>> osl = DSData.SystemInfo.OperatingConditions;

            MigraDocCore.DocumentObjectModel.Tables.Table operatingTable = osl.Count > 0
                ? GenerateSystemDataTable(document, osl)
                : null;

            if (operatingTable != null)
            {
                DefineContentSection(document, NordaVexGenRes.SectionTitleSystemOperatingConditions);
                GenerateTableTitle(lastSection, m_TableNum++, NordaVexGenRes.TableTitleSystemOperatingConditions);

                lastSection.Add(operatingTable);
                GenerateExtraSpace(document.LastSection, 2);
            }
        }

        /// <summary>
        /// The chapter also covers DMAs only when the device lists DMA priorities and the design
        /// has DMA data; otherwise the chapter title names interrupts only.
        /// </summary>
        private void GenerateIntsAndDMAs(MigraDocCore.DocumentObjectModel.Document document)
        {
            string secTitle = NordaVexGenRes.SectionTitleInterruptsDMAs;
            bool isMultiVector = !(string.IsNullOrEmpty(m_proj.SelectedDevice.DeviceParams.DmaPriorities));
            bool showDMAs = isMultiVector && DSData.DmaInfo != null;
            if (!showDMAs)
            {
                secTitle = NordaVexGenRes.SectionTitleInterrupts;
            }

            DefineContentChapter(document, secTitle, false);
            MigraDocCore.DocumentObjectModel.Section lastSection = document.LastSection;

            // Interrupts always get their own section, even when the chapter holds nothing else.
            DefineContentSection(document, NordaVexGenRes.SectionTitleInterrupts);

            IEnumerable<NordaVexInterruptInfo> intrs = DSData.InterruptInfo;

            var intrList = new List<NordaVexInterruptInfo>();
            if (intrs != null)
            {
                foreach (var intr in intrs)
                {
                    intrList.Add(intr);
                }
            }

            // Sorted by priority, then by name. GenerateInterruptsTable regroups the rows by
            // interrupt number, so this order mainly decides which entry's name labels each
            // number.
            intrList.Sort((xComp, yComp) =>
            {
                int x = xComp.Priority;
                int y = yComp.Priority;
                if (x != y)
                {
                    return x.CompareTo(y);
                }
                return xComp.Name.CompareTo(yComp.Name);
            });

            // A null table means there were no interrupts, and the no-interrupts text is written
            // instead.
            MigraDocCore.DocumentObjectModel.Tables.Table table = GenerateInterruptsTable(document, intrList);

            if (table != null)
            {
                MigraDocCore.DocumentObjectModel.Paragraph p =
                    lastSection.AddParagraph(NordaVexGenRes.ProjectHasFollowingInterrupts);
                p.Format.SpaceAfter = "0.5cm";
                GenerateTableTitle(lastSection, m_TableNum++, NordaVexGenRes.TableTitleInterrupts);
                lastSection.Add(table);

                GenerateExtraSpace(document.LastSection);

                document.LastSection.AddParagraph(NordaVexGenRes.InterruptSectionOtherResources);

                var bullets = new List<object>();

                MigraDocCore.DocumentObjectModel.Paragraph p1 = new MigraDocCore.DocumentObjectModel.Paragraph();
                p1.Add(new MigraDocCore.DocumentObjectModel.Text(NordaVexGenRes.InterruptSectionOtherResource1));
                GenerateHyperlink(p1, m_proj.SelectedDevice.DeviceParams.DatasheetInfo.TrmUrl, m_archName + " " + NordaVexGenRes.TRMName);
                bullets.Add(p1);
                p1 = new MigraDocCore.DocumentObjectModel.Paragraph();
                p1.Add(new MigraDocCore.DocumentObjectModel.Text(NordaVexGenRes.InterruptSectionOtherResource2));
                GenerateHyperlink(p1, SRG_URL, NordaVexGenRes.SRGName);
                bullets.Add(p1);
                var subList = new List<object>();
                subList.Add(NordaVexGenRes.InterruptSectionOtherResource2A);
                bullets.Add(subList);
                p1 = new MigraDocCore.DocumentObjectModel.Paragraph();
                p1.AddText(NordaVexGenRes.DatasheetForText);
                GenerateHyperlink(p1, INTR_URL, NordaVexGenRes.InterruptSectionOtherResource3);
                bullets.Add(p1);

                GenerateBulletList(document.LastSection, bullets);
            }
            else
            {
                lastSection.AddParagraph(NordaVexGenRes.ProjectHasNoInterrupts);
            }

            GenerateExtraSpace(document.LastSection);

            // DMAs get their own section, sorted the same way by priority and then name.
            if (showDMAs)
            {
                IEnumerable<NordaVexDmaInfo> dmas = DSData.DmaInfo;

                // DMAs
                DefineContentSection(document, NordaVexGenRes.SectionTitleDMAs);

                var dmaList = new List<NordaVexDmaInfo>();
                foreach (var dma in dmas)
                {
                    dmaList.Add(dma);
                }
                dmaList.Sort((xComp, yComp) =>
                {
                    int x = xComp.Priority;
                    int y = yComp.Priority;
                    if (x != y)
                    {
                        return x.CompareTo(y);
                    }
                    return xComp.Name.CompareTo(yComp.Name);
                });

                MigraDocCore.DocumentObjectModel.Tables.Table dmaTable = GenerateDMAsTable(document, dmaList);
                if (dmaTable != null)
                {
                    MigraDocCore.DocumentObjectModel.Paragraph p =
                        lastSection.AddParagraph(NordaVexGenRes.ProjectHasFollowingDMAs);
                    p.Format.SpaceAfter = "0.5cm";
                    GenerateTableTitle(lastSection, m_TableNum++, NordaVexGenRes.TableTitleDMAs);
                    lastSection.Add(dmaTable);

                    GenerateExtraSpace(document.LastSection);

                    document.LastSection.AddParagraph(NordaVexGenRes.DMASectionOtherResources);

                    var bullets = new List<object>();

                    MigraDocCore.DocumentObjectModel.Paragraph p1 = new MigraDocCore.DocumentObjectModel.Paragraph();
                    p1.Add(new MigraDocCore.DocumentObjectModel.Text(NordaVexGenRes.DMASectionOtherResource1));
                    GenerateHyperlink(p1, m_proj.SelectedDevice.DeviceParams.DatasheetInfo.TrmUrl, m_archName + " " + NordaVexGenRes.TRMName);
                    bullets.Add(p1);
                    p1 = new MigraDocCore.DocumentObjectModel.Paragraph();
                    p1.Add(new MigraDocCore.DocumentObjectModel.Text(NordaVexGenRes.DMASectionOtherResource2));
                    GenerateHyperlink(p1, SRG_URL, NordaVexGenRes.SRGName);
                    bullets.Add(p1);
                    var subList = new List<object>();
                    subList.Add(NordaVexGenRes.DMASectionOtherResource2A);
                    bullets.Add(subList);
                    p1 = new MigraDocCore.DocumentObjectModel.Paragraph();
                    p1.AddText(NordaVexGenRes.DatasheetForText);
                    GenerateHyperlink(p1, DMA_URL, NordaVexGenRes.DMASectionOtherResource3);
                    bullets.Add(p1);

                    GenerateBulletList(document.LastSection, bullets);
                }
                else
                {
                    lastSection.AddParagraph(NordaVexGenRes.ProjectHasNoDMAs);
                }
            }
        }

        #endregion

        #region Worker Thread

        /// <summary>
        /// Runs on the worker thread. It reads the design data section from the fitter archive,
        /// checks it, builds the document, renders it and saves it, checking for cancellation
        /// between steps. On every path the finally block stores data in args.Result with its
        /// ErrorStatus, closes the renderer, reports 100 and restores the culture.
        /// </summary>
        private void worker_DoWork(object sender, DoWorkEventArgs args)
        {
            CyErr err = CyErr.Ok;
            // The argument is the CyGenerateData built in BeginGenerate.
            CyGenerateData data = (CyGenerateData) args.Argument;
            m_workerCancelled = false;
            Thread ct = Thread.CurrentThread;
            // Number and date formatting in the generated text uses the invariant culture on this
            // thread, so a datasheet formats the same on any user's machine. The pool thread gets
            // its own culture back at the end, and is named only once, as a name cannot be set twice.
            System.Globalization.CultureInfo oldCulture = ct.CurrentCulture;
            ct.CurrentCulture = System.Globalization.CultureInfo.InvariantCulture;
            if (ct.Name == null)
            {
                ct.Name = NordaVexGenRes.DatasheetGenerationThreadName;
            }
            IDocRenderer renderer = null;

            try
            {
                NordaVexDesignInfo dsDesignInfo = null;
                // Progress values double as phase markers; worker_ProgressChanged reacts only to
                // 0, 20 and 90.
                worker.ReportProgress(DSGEN_PROGRESS_STARTING);
                // The archive section named by DSGEN_FITTER_ARCHIVER_SECTION is read into
                // dsDesignInfo; a failure ends the run with that error.
                err = CyMultiArchiver.GetFileSection(data.FitterFilePath, DSGEN_FITTER_ARCHIVER_SECTION,
                    out dsDesignInfo);
                if (err.IsNotOk)
                {
                    data.ErrorStatus = err;
                    args.Result = data;
                    return;
                }
                // Stores the design data and the device family before any generation method reads
                // DSData or m_archName.
                pvt_SetDSData(dsDesignInfo);
                worker.ReportProgress(DSGEN_PROGRESS_READING_HALFDONE);

                if (!(dsDesignInfo.IsValid()))
                {
                    err = new CyErr(NordaVexGenRes.ErrorMsgInvalidDesignData);
                    data.ErrorStatus = err;
                    args.Result = data;
                    return;
                }

                // A cancel here sets args.Cancel, so worker_Completed calls the cancelled callback
                // and does not read the result.
                if (worker.CancellationPending)
                {
                    args.Cancel = true;
                    m_workerCancelled = true;
                    return;
                }

                renderer = data.Renderer;
                MigraDocCore.DocumentObjectModel.Document document;
                // GeneratePdfSharp passes the document to the renderer itself, so the out document
                // is not used again here.
                err = GeneratePdfSharp(renderer, out document);
                if (err.IsNotOk)
                {
                    data.ErrorStatus = err;
                    args.Result = data;
                    return;
                }
                worker.ReportProgress(DSGEN_PROGRESS_READING_DONE);

                if (worker.CancellationPending)
                {
                    args.Cancel = true;
                    m_workerCancelled = true;
                    return;
                }

                // The renderer reports its own progress between 20 and 90. A false return is
                // handled the same way as a pending cancellation.
                bool isRendered = renderer.RenderDocument(worker, DSGEN_PROGRESS_READING_DONE,
                    DSGEN_PROGRESS_GENERATION_DONE);
                worker.ReportProgress(DSGEN_PROGRESS_GENERATION_DONE);
                if (worker.CancellationPending || !isRendered)
                {
                    args.Cancel = true;
                    m_workerCancelled = true;
                    return;
                }

                // Reached only when nothing failed and nothing was cancelled.
                renderer.SaveFile(data.OutputFilePath);
            }
            catch (Exception e)
            {
                // Exceptions from the try block become the error status instead of escaping the
                // worker, so args.Error in worker_Completed stays null for them.
                err = new CyErr(e);
            }
            finally
            {
                // This also runs after the early returns; on those paths err already holds the
                // value stored just before returning.
                data.ErrorStatus = err;
                args.Result = data;
                if (renderer != null)
                {
                    renderer.Close();
                }
                worker.ReportProgress(DSGEN_PROGRESS_SAVE_DONE);
                ct.CurrentCulture = oldCulture;
            }
        }

        /// <summary>
        /// Maps the three phase marker values to progress monitor phases and ignores every other
        /// value, including 10, 100 and the renderer's intermediate values. Nothing is reported
        /// once cancellation is pending or has happened.
        /// </summary>
        private void worker_ProgressChanged(object sender, ProgressChangedEventArgs args)
        {
            var bw = (BackgroundWorker) sender;
            if (bw.CancellationPending || m_workerCancelled)
            {
                return;
            }
            int progress = args.ProgressPercentage;
            switch (progress)
            {
                case DSGEN_PROGRESS_STARTING:
                    m_progressMonitor.StartingPhase(NordaVexGenPhaseData.READ);
                    break;
                case DSGEN_PROGRESS_READING_DONE:
                    m_progressMonitor.StartingPhase(NordaVexGenPhaseData.GENERATE);
                    break;
                case DSGEN_PROGRESS_GENERATION_DONE:
                    m_progressMonitor.StartingPhase(NordaVexGenPhaseData.SAVE);
                    break;
            }
        }

        /// <summary>
        /// Handles the end of a run. Cancelled runs call the cancelled callback if one was given;
        /// an exception that escaped the worker goes to the completed callback with an empty path;
        /// normal runs pass the stored error status and output path to the callback carried in the
        /// data.
        /// </summary>
        private void worker_Completed(object sender, RunWorkerCompletedEventArgs args)
        {
            if (args.Cancelled)
            {
                if (m_cancelledCallback != null)
                {
                    m_cancelledCallback();
                }
                return;
            }
            // These checks come before args.Result is read, because
            // RunWorkerCompletedEventArgs.Result throws for a cancelled or failed run.
            if (args.Error != null)
            {
                m_completedCallback(new CyErr(args.Error.Message), "");
                return;
            }

            var data = args.Result as CyGenerateData;

            if (data != null)
            {
                data.Callback(data.ErrorStatus, data.OutputFilePath);
            }
        }

        #endregion

        #region public methods

        /// <summary>
        /// Gets datasheet file name
        /// </summary>
        /// <param name="projName">Project name</param>
        /// <param name="includeFileExtension">If TRUE, returns the datasheet file name with file extension.
        /// Otherwise, returns only the datasheet file name.</param>
        /// <returns>Datasheet file name</returns>
        public static string GetOutputDatasheetName(string projName, bool includeFileExtension)
        {
            // Example: 'Blinky.proj', with any directory part also dropped, gives
            // 'Blinky_datasheet', plus the extension for the current render type when one is
            // requested.
            string path = Path.GetFileNameWithoutExtension(projName) + "_datasheet";
            if (includeFileExtension)
            {
                // s_renderType is static, so the extension follows the render type most recently
                // set by any constructor or by BeginGenerate.
                path += NordaVexDocRendererFactory.RenderTypeToFileExtension(s_renderType);
            }

            return path;
        }

        /// <summary>
        /// Gets datasheet file location
        /// </summary>
        /// <returns>
        /// Datasheet file location
        /// </returns>
        public string GetOutputDatasheetLocation()
        {
            // The datasheet is written straight into the project folder.
            return ProjFolderPath;
        }

        /// <summary>
        /// Images and the MigraDoc DDL file go into this subfolder; CleanupAfterGeneration deletes
        /// its files and then the folder.
        /// </summary>
        public static string GetDSGenTempFolderPath(string projectPath)
        {
            return Path.Combine(projectPath, DSGEN_FOLDER);
        }

        #region members

        /// <summary>
        /// Null when no project was given, as with the constructor that takes a folder and a name.
        /// </summary>
        private CyDWRMgr DWRMgr
        {
            get
            {
                if (m_proj == null)
                {
                    return null;
                }
                return m_proj.DWRMgr;
            }
        }

        /// <summary>
        /// Set by pvt_SetDSData, and read by nearly every chapter and table method.
        /// </summary>
        private NordaVexDesignInfo DSData { get; set; }

        /// <summary>
        /// Must run before generation, since most chapter methods read DSData; it also copies the
        /// device family into m_archName.
        /// </summary>
        public void pvt_SetDSData(NordaVexDesignInfo desInfo)
        {
            DSData = desInfo;
            m_archName = DSData.DeviceInfo.Family;
        }

        private string ProjName { get; set; }

        private string ProjFolderPath { get; set; }

        /// <summary>
        /// Must be set before generation that reaches the schematics chapter, which calls it
        /// through GenerateSchematicImages.
        /// </summary>
        public ICySchematicImageProvider SchematicImageProvider { get; set; }

        /// <summary>
        /// Used only when a DWR manager exists, to draw the pin layout.
        /// </summary>
        public ICyPinImageProvider PinLayoutImageProvider { get; set; }

        #endregion

        #region constructors

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="proj">Project</param>
        /// <param name="progressMonitor">IBuild progress monitor</param>
        /// <param name="renderType">Render type option</param>
        public NordaVexGenGenerator(CyPrjMgmtProjectPrivoNoExe proj,
            ICyBuildProgressMonitor progressMonitor, NordaVexDocRendererFactory.RenderType renderType) :
                this(progressMonitor, renderType)
        {
            // With a null project, the folder path and the name stay unset.
            m_proj = proj;
            if (m_proj != null)
            {
                ProjFolderPath = m_proj.VirtualDirectoryName;
                ProjName = m_proj.DisplayName;
            }
        }

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="projFolder">Project path</param>
        /// <param name="projName">Project name</param>
        public NordaVexGenGenerator(string projFolder, string projName, NordaVexDocRendererFactory.RenderType renderType) :
            this(null, renderType)
        {
            // Without a project, DWRMgr is null, the schematic file comes from the fixed path, and
            // there is no pin layout image.
            ProjFolderPath = (projFolder);
            ProjName = projName;
        }

        private NordaVexGenGenerator(ICyBuildProgressMonitor progressMonitor,
            NordaVexDocRendererFactory.RenderType renderType)
        {
            m_progressMonitor = progressMonitor;
            m_genTime = DateTime.Now;
            m_compDict = new CyDictionary<string, CyDictionary<string, NordaVexComponentInfo>>();
            // Writes the static render type, which is shared by every instance.
            s_renderType = renderType;
            // RTF output saves figures as PNG; other types keep the EMF default.
            if (renderType == NordaVexDocRendererFactory.RenderType.RTF)
            {
                m_figureFormat = ImageFormat.Png;
            }
        }

        #endregion

        /// <summary>
        /// Gets whether a particular device is supported for datasheet generation
        /// </summary>
        /// <param name="device"></param>
        /// <param name="errors"></param>
        /// <returns></returns>
        public static bool IsSupportedDevice(ICyDcDevice device, out string errors)
        {
            // Checks every device datasheet input that the chapters rely on and collects all the
            // missing ones instead of stopping at the first. Example: a missing TRM link and bus
            // clock name give false with errors 'TRM link, bus clock name, ', trailing separator
            // included. On success, errors is empty.
            bool isSupported = true;
            var buf = new StringBuilder();

            CyDcDataSheetInfo datasheetinfo = device.DeviceParams.DatasheetInfo;
            errors = "";

            string image = device.MarketingSeries.BlockDiagramImagePath;
            if (string.IsNullOrEmpty(image))
            {
                buf.Append("block diagram image path, ");
                isSupported = false;
            }
            CyDcDataSheetInfo.Tree<string> overview = datasheetinfo.Overview;
            if (string.IsNullOrEmpty(overview.Value))
            {
                buf.Append("overview section text, ");
                isSupported = false;
            }
            if (string.IsNullOrEmpty(datasheetinfo.TrmUrl))
            {
                buf.Append("TRM link, ");
                isSupported = false;
            }
            // The PDL link is checked only for null; an empty string passes.
            if (datasheetinfo.PDLUrl == null)
            {
                buf.Append("PDL link, ");
                isSupported = false;
            }
            if (string.IsNullOrEmpty(datasheetinfo.BusClockName))
            {
                buf.Append("bus clock name, ");
                isSupported = false;
            }

            // Only PrivoNo5 devices require the constant resources to be non-empty.
            var sysResources = GetConstantResources(device);
            // A non-empty set of system resources is required only for PrivoNo 5 devices.
            if (CyDcUtils.IsPrivoNo5(device))
            {
                if (sysResources.Count <= 0)
                {
                    buf.Append("system resources, ");
                    isSupported = false;
                }
            }

            // FlashRowSizeBytes is unsigned, so this test fails only for zero.
            if (device.DeviceParams.FlashRowSizeBytes <= 0)
            {
                buf.Append("flash row size, ");
                isSupported = false;
            }
            var flashProt = device.DeviceParams.FlashProtection;
            if (flashProt.Keys.Count <= 0)
            {
                buf.Append("flash protection, ");
                isSupported = false;
            }
            if (string.IsNullOrEmpty(datasheetinfo.SystemClockImagePath))
            {
                buf.Append("system clocks image, ");
                isSupported = false;
            }
            if (string.IsNullOrEmpty(datasheetinfo.LocalClockImagePath))
            {
                buf.Append("local clocks image, ");
                isSupported = false;
            }
            var clockInfo = datasheetinfo.ClockInfo;
            if (clockInfo.Children.Count <= 0)
            {
                buf.Append("clock info text, ");
                isSupported = false;
            }
            var pins = device.PinPackage.Pins;
            if (pins.Count <= 0)
            {
                buf.Append("pin info, ");
                isSupported = false;
            }

            if (!isSupported)
            {
                errors = buf.ToString();
            }
            return isSupported;
        }

        #endregion public methods

        #region datasheet generate handling

        /// <summary>
        /// Generates Complete Datasheet
        /// </summary>
        /// <param name="completedCallback">Delegate to call when file generation completes</param>
        /// <param name="cancelledCallback">Delegate to call when file generation is cancelled</param>
        /// <param name="fitterFilePath">File path to .fit file</param>
        /// <param name="renderType">user selection for render type</param>
        /// <returns>Result of generating datasheet</returns>
        public CyErr BeginGenerate(GenerateCompletedDelegate completedCallback,
            GenerateCanceledDelegate cancelledCallback, NordaVexDocRendererFactory.RenderType renderType,
            string fitterFilePath)
        {
            // Checks that the output file can be written, then starts the background worker and
            // returns at once; results arrive through the callbacks. When the output file is in
            // use, that error is returned and nothing is started.
            CyErr err;

            // Sets the static render type before the output name is built, so the file extension
            // matches the chosen renderer.
            s_renderType = renderType;
            m_cancelledCallback = cancelledCallback;
            m_completedCallback = completedCallback;

            IDocRenderer renderer = NordaVexDocRendererFactory.GetRenderer(renderType);
            renderer.GetFileExtension();
            string outputDatasheetName =
                Path.Combine(GetOutputDatasheetLocation(), GetOutputDatasheetName(ProjName, true));
            // The output path is the project folder plus the datasheet name with the extension for
            // this render type.
            err = CheckFile(outputDatasheetName);

            if (err.IsOk)
            {
                var inputData = new CyGenerateData();
                inputData.OutputFilePath = outputDatasheetName;
                inputData.Renderer = renderer;
                inputData.Callback = completedCallback;
                inputData.FitterFilePath = fitterFilePath;

                // A new worker is created on every call and stored in the static field that
                // CancelCurrentGeneration uses.
                worker = new BackgroundWorker();
                worker.WorkerReportsProgress = true;
                worker.WorkerSupportsCancellation = true;
                worker.DoWork += worker_DoWork;
                worker.ProgressChanged += worker_ProgressChanged;
                worker.RunWorkerCompleted += worker_Completed;

                // The handlers are attached before the start, so the first progress report already
                // reaches worker_ProgressChanged.
                worker.RunWorkerAsync(inputData);
            }

            return err;
        }

        public void CancelCurrentGeneration()
        {
            // Requests cancellation of the worker stored by the latest BeginGenerate;
            // worker_DoWork notices it at its next check.
            worker.CancelAsync();
        }

        /// <summary>
        /// Deletes each file in the temp image folder and then the folder itself. The first file
        /// that cannot be deleted stops the loop and returns an error naming it; a failure to
        /// remove the folder is ignored.
        /// </summary>
        public CyErr CleanupAfterGeneration()
        {
            CyErr err = CyErr.Ok;
            string dsGenTempFolderPath = GetDSGenTempFolderPath(ProjFolderPath);
            if (Directory.Exists(dsGenTempFolderPath))
            {
                string[] files = Directory.GetFiles(dsGenTempFolderPath);
                foreach (string file in files)
                {
                    try
                    {
                        if (File.Exists(file))
                        {
                            File.Delete(file);
                        }
                    }
                    catch (Exception ex)
                    {
                        err =
                            new CyErr(
                                "Could not clean up datasheet generation temp file: " +
                                file + " " + ex.Message);
                        return err;
                    }
                }

                try
                {
                    Directory.Delete(dsGenTempFolderPath);
                }
                catch (Exception)
                {
                    // ignored
                }
            }
            return err;
        }

        #region MigraDoc output

        private static string GetUserName()
        {
            // Returns the Windows account name of the current process identity, used on the title
            // page and as the document author.
            return System.Security.Principal.WindowsIdentity.GetCurrent().Name;
        }

        private string GetDocumentTitle()
        {
            // The resource title line, a space and the project name; used both on the title page
            // and as the document title.
            return NordaVexGenRes.TitlePageTitleLine2 + " " + ProjName;
        }

        /// <summary>
        /// With a link, adds a web hyperlink whose text is blue and underlined. With a null or
        /// empty link, adds the same text underlined but not linked and not blue, and returns null.
        /// The text is padded with HYPERLINK_PAD on both sides.
        /// </summary>
        private MigraDocCore.DocumentObjectModel.Hyperlink GenerateHyperlink(MigraDocCore.DocumentObjectModel.Paragraph p,
            string link, string linkText)
        {
            MigraDocCore.DocumentObjectModel.Hyperlink retVar = null;
            if (!String.IsNullOrEmpty(link))
            {
                retVar = p.AddHyperlink(link, MigraDocCore.DocumentObjectModel.HyperlinkType.Web);
                MigraDocCore.DocumentObjectModel.FormattedText ft = retVar.AddFormattedText(HYPERLINK_PAD + linkText + HYPERLINK_PAD);
                ft.Style = "Hyperlink";
                ft.Color = MigraDocCore.DocumentObjectModel.Colors.Blue;
                ft.Underline = MigraDocCore.DocumentObjectModel.Underline.Single;
            }
            else
            {
                MigraDocCore.DocumentObjectModel.FormattedText ft = p.AddFormattedText(HYPERLINK_PAD + linkText + HYPERLINK_PAD);
                ft.Style = "Hyperlink";
                ft.Underline = MigraDocCore.DocumentObjectModel.Underline.Single;
            }
            return retVar;
        }

        /// <summary>
        /// Adds an internal link to the bookmark named by link. The target bookmark must be created
        /// elsewhere in the document, for example by a heading whose bare title matches.
        /// </summary>
        private MigraDocCore.DocumentObjectModel.Hyperlink GenerateBookmark(MigraDocCore.DocumentObjectModel.Paragraph p,
            string link, string linkText)
        {
            MigraDocCore.DocumentObjectModel.Hyperlink retVal = p.AddHyperlink(link,
                MigraDocCore.DocumentObjectModel.HyperlinkType.Bookmark);
            MigraDocCore.DocumentObjectModel.FormattedText ft = retVal.AddFormattedText(HYPERLINK_PAD + linkText + HYPERLINK_PAD);
            ft.Style = "Hyperlink";
            ft.Color = MigraDocCore.DocumentObjectModel.Colors.Blue;
            ft.Underline = MigraDocCore.DocumentObjectModel.Underline.Single;
            return retVal;
        }

        public CyErr GeneratePdfSharp(IDocRenderer renderer, out MigraDocCore.DocumentObjectModel.Document doc)
        {
            CyErr err = CyErr.Ok;

            doc = null;
            // The temp folder must exist before the DDL file and the image files are written into
            // it.
            err = CreateDSGenTempFolder();
            if (err.IsNotOk)
            {
                return err;
            }

            MigraDocCore.DocumentObjectModel.Document document = new MigraDocCore.DocumentObjectModel.Document();

            // The renderer receives the document before it is filled; it is the same object that
            // the chapters below add to.
            renderer.SetDocument(document);


            document.Info.Title = GetDocumentTitle();
            document.Info.Subject = string.Format(NordaVexGenRes.DocumentSubject, ProjName);
            document.Info.Author = GetUserName();

            string migraDocPath = Path.Combine(GetDSGenTempFolderPath(ProjFolderPath), MIGRADOC_TEMP_FILE);
            // Writes the document as MigraDoc DDL text into the temp folder.
            MigraDocCore.DocumentObjectModel.IO.DdlWriter.WriteToFile(document, migraDocPath);

            // Define the styles used in the document
            DefineStyles(document);

            // Create a section for the cover page
            GenerateTitlePage(document);

            // Create a section for the copyright page
            GenerateCopyrightPage(document);

            // Create a section for the table of contents
            GenerateTableOfContents(document);

            // Create a page for the Overview section
            GenerateOverviewSection(document);

            // Create a page for the Pin Layout section
            err = GeneratePinsSection(document);
            // Pin and schematic errors end generation for every render type except TXT. For TXT
            // they are cleared, and the document continues without the missing images.
            if ((s_renderType != NordaVexDocRendererFactory.RenderType.TXT) && err.IsNotOk)
            {
                return err;
            }
            if (err.IsNotOk)
            {
                err = CyErr.Ok;
            }

            // Create a section for the system resources section
            GenerateSystemResourcesSection(document);

            // Create a section for the clock section
            GenerateClocksSection(document);

            // Create a section for the interrupt section
            GenerateIntsAndDMAs(document);

            // Create a section for the flash section
            GenerateFlashSection(document);

            // Create a section for the bootloader section
            GenerateBootloaderSection(document);

            // Create a section for the peripheral info
            err = GenerateSchematicsSection(document);
            if ((s_renderType != NordaVexDocRendererFactory.RenderType.TXT) && err.IsNotOk)
            {
                return err;
            }
            if (err.IsNotOk)
            {
                err = CyErr.Ok;
            }

            // Create a section for the components
            GenerateComponentsSection(document);

            // Create a section for other resources
            GenerateOtherResourcesSection(document);

            doc = document;
            return err;
        }

        #region MigraDoc output methods

        /// <summary>
        /// Starts a new page inside the current section without opening a new section.
        /// </summary>
        private void GeneratePageBreak(MigraDocCore.DocumentObjectModel.Section sect)
        {
            sect.AddPageBreak();
        }

        /// <summary>
        /// Adds one blank paragraph.
        /// </summary>
        private void GenerateExtraSpace(MigraDocCore.DocumentObjectModel.Section sect)
        {
            GenerateExtraSpace(sect, 1);
        }

        /// <summary>
        /// Adds count paragraphs, each holding a newline; a count of zero or less adds nothing.
        /// </summary>
        private void GenerateExtraSpace(MigraDocCore.DocumentObjectModel.Section sect, int count)
        {
            for (; count > 0; --count)
            {
                sect.AddParagraph(Environment.NewLine);
            }
        }

        #endregion

        #endregion

        #endregion

        #endregion

        #region private data

        #region output generation constants

        // format options
        private const string GO_URL = "http://www.chipvendor.example/go/";
        /// <summary>
        /// Link targets for the resource bullets, including the interrupt, DMA, pins and bootloader
        /// datasheet links. Being non-empty, they always become live hyperlinks in
        /// GenerateHyperlink.
        /// </summary>
        private const string SRG_URL = "http://www.chipvendor.example/go/comp_cy_boot";
        private const string DMA_URL = "http://www.chipvendor.example/go/comp_cy_dma";
        private const string INTR_URL = "http://www.chipvendor.example/go/comp_cy_isr";
        private const string PINS_URL = "http://www.chipvendor.example/go/comp_cy_pins";
        private const string BTLDR_URL = "http://www.chipvendor.example/go/comp_bootloader";

        /// <summary>
        /// Subfolders under the install location that hold the bundled pictures, such as the logo
        /// and the bootloader memory maps.
        /// </summary>
        private const string IMAGE_FOLDER1_NAME = "dev";
        private const string IMAGE_FOLDER2_NAME = "datasheet";

        /// <summary>
        /// File name of the DDL copy written into the temp folder.
        /// </summary>
        private const string MIGRADOC_TEMP_FILE = "MigraDoc.mdddl";

        /// <summary>
        /// Heading counters maintained by DefineContentChapter, DefineContentSection and
        /// DefineContentSubSection. The chapter counter starts at 0, so the first chapter is number
        /// 1.
        /// </summary>
        private int m_ChapterNum;
        private int m_SectionNum;
        private int m_SubSectionNum;

        /// <summary>
        /// Caption counters start at 1 and advance only when a caption is generated.
        /// </summary>
        private int m_TableNum = 1;
        private int m_FigureNum = 1;

        /// <summary>
        /// One space on each side of every link and bookmark text.
        /// </summary>
        private const string HYPERLINK_PAD = " ";

        /// <summary>
        /// Default save format for figures; the constructor switches it to PNG for RTF output.
        /// </summary>
        private ImageFormat m_figureFormat = ImageFormat.Emf;

        /// <summary>
        /// The loaded project, or null when the generator was built from a folder and a name.
        /// </summary>
        private CyPrjMgmtProjectPrivoNoExe m_proj;

        /// <summary>
        /// The _render type. 
        /// </summary>
        private static NordaVexDocRendererFactory.RenderType s_renderType = NordaVexDocRendererFactory.RenderType.PDF;

        /// <summary>
        /// Device family name, set by pvt_SetDSData and used in reference-manual link texts and the
        /// flash introduction.
        /// </summary>
        private string m_archName;
        /// <summary>
        /// Taken once in the constructor, so every time stamp in one document matches.
        /// </summary>
        private DateTime m_genTime;

        /// <summary>
        /// The section holding the table of contents.
        /// </summary>
        private MigraDocCore.DocumentObjectModel.Section TOCSection;

        /// <summary>
        /// Maps a type-and-version string to instance names and their component info. The
        /// schematics chapter fills it and the components chapter reads it.
        /// </summary>
        private CyDictionary<string, CyDictionary<string, NordaVexComponentInfo>> m_compDict;

        /// <summary>
        /// The m_progress monitor. 
        /// </summary>
        private readonly ICyBuildProgressMonitor m_progressMonitor;

        /// <summary>
        /// The m_cancelled callback. 
        /// </summary>
        private GenerateCanceledDelegate m_cancelledCallback;

        /// <summary>
        /// The m_completed callback. 
        /// </summary>
        private GenerateCompletedDelegate m_completedCallback;

        /// <summary>
        /// The worker. 
        /// </summary>
        private static BackgroundWorker worker;

        /// <summary>
        /// The m_worker cancelled. 
        /// </summary>
        private bool m_workerCancelled;

        #region Constants

        /** default name of folder under firmware for build results/reports - must correspond to installer */
        private const string DSGEN_FOLDER = "Datasheet_Images";
        /// <summary>
        /// Fixed file name of the pin layout image in the temp folder.
        /// </summary>
        private const string DSGEN_PIN_IMAGE_NAME = "pin_layout_image.png";
        /// <summary>
        /// Format string for schematic sheet image names, where {0} is the zero-based sheet
        /// position.
        /// </summary>
        private const string DSGEN_SCHEMATIC_SHEET_IMAGE_NAME = "sheet_{0}.png";
        /// <summary>
        /// Name of the fitter archive section that holds the datasheet design data.
        /// </summary>
        private const string DSGEN_FITTER_ARCHIVER_SECTION = "DATASHEET_INFO";
        /// <summary>
        /// Parameter name that adds the suppressed-API note under a component's parameter table.
        /// </summary>
        private const string SUPPRESS_API_PARAM = "CY_SUPPRESS_API_GEN";

        /// <summary>
        /// Progress markers in percent. 0, 20 and 90 start the read, generate and save phases in
        /// worker_ProgressChanged; 10 and 100 change no phase.
        /// </summary>
        private const int DSGEN_PROGRESS_STARTING = 0;
        private const int DSGEN_PROGRESS_READING_DONE = 20;
        private const int DSGEN_PROGRESS_READING_HALFDONE = 10;
        private const int DSGEN_PROGRESS_GENERATION_DONE = 90;
        private const int DSGEN_PROGRESS_SAVE_DONE = 100;
        #endregion Constants

        #region xml parsing helpers (dupes in Generic too...)

        public const string CMD_LINE_ARG_RENDER_TYPE = "-.datasheetformat";
        /// <summary>
        /// Component parameter values starting with this XML declaration prefix are kept out of the
        /// parameter tables.
        /// </summary>
        public const string XML_PARAM_MARKER = "<?xml";

        #endregion

        #endregion generate routines

        #endregion private data
    }
}
