/*
 * Produces a database's output documents: a descriptive specification written through a
 * DocumentWriter, a delimited text export, and an XML report. ReportBuilder writes a fixed
 * sequence of resource texts and inserts the per-group field tables that GroupSplitter builds from
 * the record's editable fields and the lookup service. For XML, ReportBodyWriter drives an
 * IRecordStore through a fixed call order: open, header, conditions, column names, rows with group
 * and grand subtotals, then close. XmlReportWriter turns each of those calls into elements on one
 * XmlWriter that all the callbacks share. SubtotalTracker accumulates countable columns, and the
 * license state decides whether subtotals are shown or replaced. TempFileExporter writes the XML
 * to a data-folder file without the license check, and LinkedRecordHelper restores and stores a
 * reference-field filter selection on the record's proxy.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace App.Catalog
{
    // データベース1つ分の出力仕様書の作成
    internal class ReportBuilder
    {
        internal ReportBuilder()
        {
        }

        /// <summary>
        /// Writes the whole specification in one pass. Each section is a heading followed by
        /// resource texts, and only the record's DisplayName and the field tables depend on input.
        /// The writer appends in call order, so moving a call moves its text in the document.
        /// BeginDocument comes first and Finish is the last call.
        /// </summary>
        internal void WriteReport(Record record, ILookupService lookups, DocumentWriter writer)
        {
            // キット情報
            writer.BeginDocument(ResourceStrings.Get(48406));
            writer.SetTitle(ResourceStrings.Get(48406));
            // Heading text is built by concatenating around DisplayName; in C# a null DisplayName
            // concatenates as an empty string.
            writer.WriteHeading(2, ResourceStrings.Get(36327) + record.DisplayName + ResourceStrings.Get(48437));
            writer.WriteNote(ResourceStrings.Get(48445) + record.DisplayName + ResourceStrings.Get(48265));
            writer.WriteNote(ResourceStrings.Get(48138));
            writer.WriteNote(ResourceStrings.Get(48253));
            writer.WriteLink(ResourceStrings.Get(48964), ResourceStrings.Get(49007), true);

            // 出力設定情報
            writer.WriteNote(ResourceStrings.Get(49018));
            writer.WriteNote(ResourceStrings.Get(48824));
            writer.WriteHeading(2, ResourceStrings.Get(48875));
            writer.WriteParagraph(ResourceStrings.Get(48652));
            writer.WriteParagraph(ResourceStrings.Get(47560));
            writer.WriteParagraph(ResourceStrings.Get(47412));
            writer.WriteList(new[] { ResourceStrings.Get(47471), ResourceStrings.Get(47257), ResourceStrings.Get(47315), ResourceStrings.Get(47339), ResourceStrings.Get(47206), ResourceStrings.Get(48096) });
            writer.WriteParagraph(ResourceStrings.Get(48126));
            writer.WriteParagraph(ResourceStrings.Get(47814));
            writer.WriteParagraph(ResourceStrings.Get(47649));

            // リストの説明
            writer.WriteHeading(2, ResourceStrings.Get(47739));
            writer.WriteParagraph(ResourceStrings.Get(46478));
            writer.WriteParagraph(ResourceStrings.Get(46265));
            writer.WriteParagraph(ResourceStrings.Get(47023) + record.DisplayName + ResourceStrings.Get(47095));
            writer.WriteParagraph(ResourceStrings.Get(46882));

            // リスト
            var splitter = new GroupSplitter(record);
            // Writes one level-3 heading and one table per group from GroupSplitter. GroupSections
            // never returns an empty list, so at least one table is written even when the record
            // has no editable fields.
            foreach (var group in splitter.GroupSections(lookups))
            {
                writer.WriteHeading(3, group.Name);
                // A group's notes are written before its table.
                foreach (var note in group.Notes)
                    writer.WriteParagraph(note);
                writer.BeginTable();
                foreach (var entry in group.Entries)
                {
                    // Each table row has two cells, Label then Description, in that order.
                    var row = new List<string>();
                    row.Add(entry.Label);
                    row.Add(entry.Description);
                    writer.WriteTableRow(row);
                }
                writer.EndTable();
            }

            // 編集項目
            writer.WriteHeading(2, ResourceStrings.Get(46842));
            writer.WriteParagraph(ResourceStrings.Get(46604));
            writer.WriteParagraph(ResourceStrings.Get(45318));
            writer.WriteParagraph(ResourceStrings.Get(45396));
            writer.WriteParagraph(ResourceStrings.Get(45216));
            writer.WriteList(new[] { ResourceStrings.Get(45269), ResourceStrings.Get(45079), ResourceStrings.Get(45144), ResourceStrings.Get(46013) });
            writer.WriteParagraph(ResourceStrings.Get(46057));
            // Has the same four-item shape as the previous list; only the second item differs.
            writer.WriteList(new[] { ResourceStrings.Get(45269), ResourceStrings.Get(45849), ResourceStrings.Get(45144), ResourceStrings.Get(46013) });
            writer.WriteParagraph(ResourceStrings.Get(45888));
            writer.WriteParagraph(ResourceStrings.Get(45595));

            // 復元機能
            writer.WriteHeading(1, ResourceStrings.Get(52706));
            writer.WriteParagraph(ResourceStrings.Get(52731));

            // 実行結果のヘッダー
            writer.WriteHeading(2, ResourceStrings.Get(52468));
            writer.WriteParagraph(ResourceStrings.Get(52255));

            // 実行結果
            writer.WriteList(new[] { ResourceStrings.Get(53156), ResourceStrings.Get(53183), ResourceStrings.Get(52997), ResourceStrings.Get(53080), ResourceStrings.Get(52889) });
            writer.WriteParagraph(ResourceStrings.Get(52944));

            // 実行時の動作設定
            writer.WriteHeading(2, ResourceStrings.Get(52814));
            // DisplayName is inserted into the text the same way as in the earlier sections.
            writer.WriteParagraph(ResourceStrings.Get(52824) + record.DisplayName + ResourceStrings.Get(51632));
            writer.WriteParagraph(ResourceStrings.Get(51685));
            writer.WriteParagraph(ResourceStrings.Get(51508));

            // シートの分類
            writer.WriteHeading(2, ResourceStrings.Get(51404));
            writer.WriteParagraph(ResourceStrings.Get(51416));
            writer.WriteParagraph(ResourceStrings.Get(52111));
            writer.WriteParagraph(ResourceStrings.Get(51844));
            writer.WriteParagraph(ResourceStrings.Get(51776));
            // More level-2 sections follow, each with a heading and one or two paragraphs.
            writer.WriteHeading(2, ResourceStrings.Get(50438));
            writer.WriteParagraph(ResourceStrings.Get(50468));
            writer.WriteParagraph(ResourceStrings.Get(50390));
            writer.WriteHeading(2, ResourceStrings.Get(51000));
            writer.WriteParagraph(ResourceStrings.Get(51009));
            writer.WriteHeading(2, ResourceStrings.Get(50874));
            writer.WriteParagraph(ResourceStrings.Get(50903));
            writer.WriteHeading(2, ResourceStrings.Get(50777));
            writer.WriteParagraph(ResourceStrings.Get(50802));
            writer.WriteParagraph(ResourceStrings.Get(49422));

            // 出力の終了
            writer.Finish();
        }
    }

    // 出力項目の整理
    internal class GroupSplitter
    {
        /// <summary>
        /// Set only by the constructor. The splitter keeps no other state, so GroupSections can be
        /// called repeatedly with different lookup services.
        /// </summary>
        private Record record;      // 処理対象のデータベース

        // コンストラクタ
        public GroupSplitter(Record source)
        {
            record = source;
        }

        // 項目一覧(編集可能な項目のみ)
        // 項目が無い場合はID=Guid.Emptyの項目1件だけのグループを返す
        public IReadOnlyList<ReportGroup> GroupSections(ILookupService lookups)
        {
            // Only fields whose CurrentLink reports IsEditable enter the report. They keep the
            // order GetFields(true) returns, and that is their order within each group.
            var fields = new List<FieldRecord>();
            foreach (var field in record.Proxy.GetLayout().GetFields(true))
            {
                if (field.CurrentLink.IsEditable)
                    fields.Add(field);
            }

            // 項目が無い場合
            var extraEntries = lookups.Lookups;
            // The placeholder path is taken only when both sources are empty. If either one has
            // items, the two real groups are built instead. A record with no editable fields but
            // with lookup entries therefore still gets a normal table.
            if (fields.Count == 0 && extraEntries.Count == 0)
            {
                var emptyGroups = new List<ReportGroup>();
                var emptyGroup = new ReportGroup(ResourceStrings.Get(49272));
                emptyGroups.Add(emptyGroup);
                emptyGroup.AddEntry(new FieldDescriptor(Guid.Empty, ResourceStrings.Get(50061), "", ""));
                return emptyGroups;
            }

            // Both groups are created up front and filled in the same pass. A group that ends up
            // with no entries is dropped at the end.
            var fixedGroup = new ReportGroup(ResourceStrings.Get(50160)); // 固定問
            var repeatGroup = new ReportGroup(ResourceStrings.Get(50168)); // 繰返し問

            // 通常項目
            foreach (var field in fields)
            {
                // A non-null name from the lookup service replaces the field type's display name,
                // and the sort value becomes an empty string. A null name keeps the field's own
                // TypeDisplayName and CurrentSortValue.
                var resolvedName = lookups.ResolveName(record, field.ItemId);
                FieldDescriptor descriptor;
                if (resolvedName == null)
                    descriptor = new FieldDescriptor(field.ItemId, field.DisplayName, field.CurrentLink.TypeDisplayName, field.CurrentSortValue);
                else
                    descriptor = new FieldDescriptor(field.ItemId, field.DisplayName, resolvedName, "");
                // Placement is decided per field id: HasValue true sends the entry to the repeat
                // group, false to the fixed group.
                if (lookups.HasValue(field.ItemId))
                    repeatGroup.AddEntry(descriptor);
                else
                    fixedGroup.AddEntry(descriptor);

                // グループごとの注記を追加
                if (lookups.GetLabel(field.ItemId) != null)
                    fixedGroup.AddNote(lookups.GetLabel(field.ItemId));
                // Notes are attached by their source, not by where the entry went. A label goes to
                // the fixed group and a code goes to the repeat group, even if the field itself
                // landed in the other group. Each check calls the lookup twice: once to test for
                // null and once to fetch the text.
                if (lookups.GetCode(field.ItemId) != null)
                    repeatGroup.AddNote(lookups.GetCode(field.ItemId));
            }

            // 復元時項目
            foreach (var entry in extraEntries)
            {
                // Lookup entries are appended after all fields and routed with the same HasValue
                // test, so ordinary fields come first within a group.
                if (lookups.HasValue(entry.EntryId))
                    repeatGroup.AddEntry(entry); // Grid
                else
                    fixedGroup.AddEntry(entry); // NoGrid
            }

            var groups = new List<ReportGroup>();
            // A group without entries is dropped even if notes were added to it. For example,
            // three fields with HasValue false give one group under the fixed name. One field of
            // each kind gives two groups: the fixed one is renamed and listed first.
            if (fixedGroup.Entries.Count > 0)
            {
                // 混在の場合は名称を変更
                if (repeatGroup.Entries.Count > 0)
                    fixedGroup.Name = ResourceStrings.Get(49943);
                groups.Add(fixedGroup);
            }
            if (repeatGroup.Entries.Count > 0) // 繰返し問のみ or 混在
                groups.Add(repeatGroup);
            // Every field and lookup entry lands in one of the two groups, so at least one group
            // is added here and the returned list is never empty.
            return groups;
        }
    }

    // 区切り文字形式の出力
    internal class DelimitedWriter
    {
        /// <summary>
        /// Supplies the filter columns, the matching records and the license state. It is set only
        /// by the constructor.
        /// </summary>
        private ViewFilterSet filterSet;      // 処理対象の情報
        private string separator;  // 区切り文字

        // コンストラクタ
        public DelimitedWriter(ViewFilterSet source)
        {
            filterSet = source;
            // The separator is the current culture's list separator: for example a comma under
            // en-US and a semicolon in many European cultures. The same data can therefore produce
            // different files depending on the culture active at construction.
            Separator = System.Globalization.CultureInfo.CurrentCulture.TextInfo.ListSeparator;
        }

        // Excel向けCSV形式のテキスト出力
        // 戻り値 : 出力結果のトランザクション数(エラー時は例外)
        public int WriteRows(System.IO.TextWriter output, FilterContext context)
        {
            // ライセンスが無い場合は出力できない
            if (!filterSet.Source.Database.IsLicensed)
                throw new UnlicensedException(ResourceStrings.Get(49945));

            // ヘッダー行
            for (var column = 0; column < filterSet.Filters.Count; column++)
            {
                // The license check above runs before any output, so an unlicensed database leaves
                // the TextWriter untouched. A separator goes before every column except the first.
                // With three filters, each line has two separators and no trailing one.
                if (column > 0)
                    output.Write(Separator);
                // Header cells wrap the escaped field name in the same enclosing resource string
                // on both sides.
                output.Write(ResourceStrings.Get(50005) + Escape(filterSet.Filters[column].FieldName) + ResourceStrings.Get(50005));
            }
            // WriteLine uses the TextWriter's own NewLine setting, not a fixed line ending.
            output.WriteLine();

            // トランザクション単位で処理
            var records = filterSet.GetMatchingRecords(context, null);
            // GetMatchingRecords is called once with a null second argument. Its Count is reused
            // as the return value, so the returned number equals the data rows written.
            foreach (var recordEntry in records) // トランザクション単位で処理
            {
                for (var column = 0; column < filterSet.Filters.Count; column++)
                {
                    // 出力項目
                    if (column > 0)
                        output.Write(Separator);
                    // Columns follow the Filters order used for the header row. Each value is
                    // looked up by the field's ItemId in the record's Values.
                    var entry = filterSet.Filters[column];
                    // FieldFlags is compared with ==, so only an exact Boolean or Text value
                    // selects those branches; any other value uses the generic form. Text values
                    // get a different opening resource string than the generic case but the same
                    // closing one.
                    if (entry.Field.CurrentLink.FieldFlags == AccessFlags.Boolean) // 真偽
                    {
                        // Boolean cells are judged from StoredValueLatest and written as one of
                        // two fixed resource texts, without enclosing or escaping. Every other
                        // column uses EditValueLatest.
                        if (entry.Field.CurrentLink.IsChecked(recordEntry.Values[entry.Field.ItemId].StoredValueLatest))
                            output.Write(ResourceStrings.Get(50003));  // Checked
                        else
                            output.Write(ResourceStrings.Get(50014));    // NoChecked
                    }
                    else if (entry.Field.CurrentLink.FieldFlags == AccessFlags.Text)// 文字列
                            output.Write(ResourceStrings.Get(50008) + Escape(recordEntry.Values[entry.Field.ItemId].EditValueLatest) + ResourceStrings.Get(50005));
                    else // その他の項目
                            output.Write(ResourceStrings.Get(50005) + Escape(recordEntry.Values[entry.Field.ItemId].EditValueLatest) + ResourceStrings.Get(50005));
                }
                output.WriteLine();
            }

            return records.Count;
        }

        // 列区切り文字
        private string Separator
        {
            get { return separator; }
            set { separator = value; }
        }

        // セル内の囲み文字をエスケープする
        private string Escape(string text)
        {
            // Escapes the enclosing string inside cell text by replacing every occurrence with
            // another resource string. Replace is an instance call, so a null text throws here.
            return text.Replace(ResourceStrings.Get(50005), ResourceStrings.Get(50021));
        }
    }

    // XML形式のレポート出力
    internal class XmlReportWriter : IRecordStore
    {
        /// <summary>
        /// Created by ExportInternal and shared by every IRecordStore callback. The callbacks work
        /// only while ReportBodyWriter.WriteBody runs inside ExportInternal, because the field is
        /// null before the first export.
        /// </summary>
        private System.Xml.XmlWriter writer;
        /// <summary>
        /// Passed to ReportBodyWriter, which prints it in the date element.
        /// </summary>
        private System.DateTime timestamp;

        private const string MemoTag = "memo";
        private const string InfoTag = "info";
        private const string ColumnTag = "col";
        private const string SubtotalTag = "sub";
        private const string GrandTotalTag = "grand";
        private const string PointTag = "pt";

        // 対象日時
        internal System.DateTime Timestamp
        {
            get { return timestamp; }
            private set { timestamp = value; }
        }

        // 既定値
        public XmlReportWriter()
            : this(System.DateTime.Now)
        {
        }

        /// <summary>
        /// Lets a caller fix the report time. TempFileExporter passes its own start time, so the
        /// file content matches its StartedAt.
        /// </summary>
        internal XmlReportWriter(System.DateTime time)
        {
            Timestamp = time;
        }

        // XMLのファイル名を返却
        public string GetFileName(ViewFilterSet filterSet)
        {
            // Delegates to ReportBodyWriter.GetName, which returns the filter set's Name.
            return ReportBodyWriter.GetName(filterSet);
        }

        // 定義文字列
        private string TitleStyle
        {
            // These style strings are read from resources on each access and spliced into the
            // header's definition text in SaveBatch.
            get { return ResourceStrings.Get(50018); }
        }

        private string CellStyle
        {
            get { return ResourceStrings.Get(50029); }
        }

        private string ValueStyle
        {
            get { return ResourceStrings.Get(50024); }
        }

        private string SubtotalStyle
        {
            get { return ResourceStrings.Get(50035); }
        }

        private string TotalStyle
        {
            // Reads the same resource as SubtotalStyle.
            get { return ResourceStrings.Get(50035); }
        }

        private string GroupStyle
        {
            get { return ResourceStrings.Get(50047); }
        }

        // XML形式出力
        public int Export(System.IO.TextWriter output, ViewFilterSet filterSet, FilterContext context)
        {
            // Public entry point; it always enforces the license check.
            return ExportInternal(output, filterSet, context, true);
        }

        internal int ExportInternal(System.IO.TextWriter output, ViewFilterSet filterSet, FilterContext context, bool checkLicense)
        {
            // When checkLicense is true, an unlicensed database throws before the XmlWriter is
            // created, so nothing is written.
            if (checkLicense)
                if (!filterSet.Source.Database.IsLicensed)
                    throw new UnlicensedException(ResourceStrings.Get(49945));

            var settings = new System.Xml.XmlWriterSettings();
            settings.Indent = true;
            settings.IndentChars = ResourceStrings.Get(34402);
            // With OmitXmlDeclaration set, the WriteStartDocument call in SaveBatch emits no XML
            // declaration. Indentation uses a resource string as IndentChars.
            settings.OmitXmlDeclaration = true;
            // By default XmlWriter.Create leaves the passed TextWriter open, so closing it is the
            // caller's job; TempFileExporter does this with a using block.
            writer = System.Xml.XmlWriter.Create(output, settings);
            try
            {
                var bodyWriter = new ReportBodyWriter(Timestamp);
                // WriteBody calls back into this object's IRecordStore methods in a fixed order,
                // and those calls open and close every element. Flush and Close run only if it
                // returns normally.
                var count = bodyWriter.WriteBody(this, filterSet, context);
                writer.Flush();
                writer.Close();
                return count;
            }
            finally
            {
                // The finally block disposes the writer even when WriteBody throws; the exception
                // still propagates to the caller.
                if (writer != null)
                    ((System.IDisposable)writer).Dispose();
            }
        }

        // 出力開始時に呼び出されます
        void IRecordStore.SaveBatch(string name, System.Collections.Generic.IReadOnlyList<ViewFilterEntry> entries)
        {
            // First callback of an export. It opens the document and the root element, writes the
            // header, then opens the body element, which stays open until Flush.
            writer.WriteStartDocument();

            // ルート要素
            writer.WriteStartElement(ResourceStrings.Get(40017), ResourceStrings.Get(40028));
            writer.WriteAttributeString(ResourceStrings.Get(40063), ResourceStrings.Get(40839));

            // ヘッダー部分
            writer.WriteStartElement(ResourceStrings.Get(40833));
            writer.WriteStartElement(ResourceStrings.Get(40844));
            writer.WriteString(name);
            writer.WriteEndElement();

            writer.WriteStartElement(ResourceStrings.Get(40854));
            writer.WriteAttributeString(ResourceStrings.Get(40848), ResourceStrings.Get(40859));
            // The definition is one string built from fixed resource fragments with the style
            // properties spliced in, plus one entry per detail column. WriteString escapes the
            // whole string as element text.
            var definition = ResourceStrings.Get(35217);
            definition += ResourceStrings.Get(50043);
            definition += ResourceStrings.Get(49845);
            definition += ResourceStrings.Get(49875) + TitleStyle + ResourceStrings.Get(49891);
            definition += ResourceStrings.Get(49749) + TotalStyle + ResourceStrings.Get(49765);
            definition += ResourceStrings.Get(56711);
            definition += ResourceStrings.Get(56728) + CellStyle + ResourceStrings.Get(56744);
            definition += ResourceStrings.Get(56589) + ValueStyle + ResourceStrings.Get(56605);
            definition += ResourceStrings.Get(56653) + SubtotalStyle + ResourceStrings.Get(56669);
            definition += ResourceStrings.Get(56508) + TotalStyle + ResourceStrings.Get(56524);
            definition += ResourceStrings.Get(56361) + GroupStyle + ResourceStrings.Get(56388);
            definition += ResourceStrings.Get(56399);
            definition += ResourceStrings.Get(57250);
            for (var column = 0; column < entries.Count; column++)
            {
                // Column indexes start at 0 and match the column attributes on header, data and
                // summary cells. For example, two entries produce definitions for columns 0 and 1,
                // each with its GetColumnKind text.
                definition += ResourceStrings.Get(57093) + column.ToString() + ResourceStrings.Get(57101) + GetColumnKind(entries[column]) + ResourceStrings.Get(56388);
            }
            writer.WriteString(definition);
            writer.WriteEndElement();

            // Closes the header element. The body element opened next is left open for the later
            // callbacks.
            writer.WriteEndElement();

            // 本体部分
            writer.WriteStartElement(ResourceStrings.Get(39497));
        }

        // 名称と日時
        void IRecordStore.RenameEntry(string name, string dateText)
        {
            // Writes two sibling elements: the report name, then the date text that WriteBody
            // supplies.
            writer.WriteStartElement(ResourceStrings.Get(57118));
            writer.WriteString(name);
            writer.WriteEndElement();
            writer.WriteStartElement(ResourceStrings.Get(39508));
            writer.WriteAttributeString(ResourceStrings.Get(39506), ResourceStrings.Get(57115));
            writer.WriteString(dateText);
            writer.WriteEndElement();
        }

        // グループ項目名
        void IRecordStore.RemoveEntry(string text)
        {
            // Writes a single element holding the group-field caption that WriteBody builds.
            writer.WriteStartElement(ResourceStrings.Get(57126));
            writer.WriteString(text);
            writer.WriteEndElement();
        }

        // 絞込条件を出力
        void IRecordStore.WriteConditions(System.Collections.Generic.IReadOnlyList<string> conditions)
        {
            // A fixed caption element comes first, then one element per condition. WriteBody calls
            // this only when there is at least one condition.
            writer.WriteStartElement(ResourceStrings.Get(57126));
            writer.WriteString(ResourceStrings.Get(57123));
            writer.WriteEndElement();
            for (var index = 0; index < conditions.Count; index++)
            {
                writer.WriteStartElement(ResourceStrings.Get(57129));
                writer.WriteString(conditions[index]);
                writer.WriteEndElement();
            }
        }

        // ヘッダー行
        void IRecordStore.AppendRecords(System.Collections.Generic.IReadOnlyList<ViewFilterEntry> entries)
        {
            // Opens three nested elements and closes only the inner two, then opens the detail
            // element. Both open elements stay open until ReplaceRecords closes them, so every row
            // written between these calls lands inside them.
            writer.WriteStartElement(ResourceStrings.Get(38275));
            writer.WriteStartElement(ResourceStrings.Get(57142));
            writer.WriteStartElement(ResourceStrings.Get(38285));
            for (var column = 0; column < entries.Count; column++)
            {
                // 項目名
                writer.WriteStartElement(ResourceStrings.Get(57136));
                writer.WriteStartElement(ResourceStrings.Get(57149));
                // The cell attribute is a fixed prefix plus the column index; data and summary
                // cells use the same scheme.
                writer.WriteAttributeString(ResourceStrings.Get(39506), ResourceStrings.Get(57145) + column.ToString());
                writer.WriteString(entries[column].FieldName);
                writer.WriteEndElement();
                writer.WriteEndElement();
            }
            writer.WriteEndElement();
            writer.WriteEndElement();

            // 明細部分
            writer.WriteStartElement(ResourceStrings.Get(57157));
        }

        // グループ見出し行
        void IRecordStore.WriteGroupHeader(string groupValue, int columnCount)
        {
            // A group header is one row with one cell whose span attribute is columnCount, so it
            // covers every detail column.
            writer.WriteStartElement(ResourceStrings.Get(38285));
            writer.WriteStartElement(ResourceStrings.Get(38282));
            writer.WriteAttributeString(ResourceStrings.Get(57167), columnCount.ToString());
            writer.WriteStartElement(ResourceStrings.Get(57126));
            writer.WriteString(groupValue);
            writer.WriteEndElement();
            writer.WriteEndElement();
            writer.WriteEndElement();
        }

        // 明細行
        void IRecordStore.UpdateRecords(System.Collections.Generic.IReadOnlyList<ViewFilterEntry> entries, System.Collections.Generic.IReadOnlyList<string> values)
        {
            // Writes one row. The two lists are matched by index, so values must have at least as
            // many items as entries.
            writer.WriteStartElement(ResourceStrings.Get(38285));
            for (var column = 0; column < entries.Count; column++)
            {
                var entry = entries[column];
                var value = values[column];
                writer.WriteStartElement(ResourceStrings.Get(38282));

                // 複数値の項目は行ごとに出力
                if (entry.Field.CurrentLink.IsMultiValue)
                {
                    writer.WriteAttributeString(ResourceStrings.Get(39506), ResourceStrings.Get(57175));
                    // Multi-value cells split on '\n' only, and each line becomes its own data
                    // element with the same column attribute. For example, "a\nb" gives two
                    // elements, and a trailing newline adds an empty one. A carriage return before
                    // a newline stays in the line text.
                    var lines = value.Split('\n');
                    for (int line = 0, loopTo = lines.Length - 1; line <= loopTo; line++)
                    {
                        writer.WriteStartElement(ResourceStrings.Get(57149));
                        writer.WriteAttributeString(ResourceStrings.Get(39506), ResourceStrings.Get(57145) + column.ToString());
                        writer.WriteString(lines[line]);
                        writer.WriteEndElement();
                    }
                }
                // 単一値の項目
                else
                {
                    writer.WriteStartElement(ResourceStrings.Get(57149));
                    writer.WriteAttributeString(ResourceStrings.Get(39506), ResourceStrings.Get(57145) + column.ToString());
                    writer.WriteString(value);
                    writer.WriteEndElement();
                }
                writer.WriteEndElement();
            }
            writer.WriteEndElement();
        }

        // グループ小計を出力
        void IRecordStore.DeleteKeys(System.Collections.Generic.IReadOnlyList<string> values)
        {
            // Group subtotal rows and grand total rows both use WriteSummaryRows and differ only
            // in the style attribute passed in.
            WriteSummaryRows(values, ResourceStrings.Get(57170));
        }

        // 総計を出力
        void IRecordStore.WriteTotals(System.Collections.Generic.IReadOnlyList<string> values)
        {
            WriteSummaryRows(values, ResourceStrings.Get(57182));
        }

        private void WriteSummaryRows(System.Collections.Generic.IReadOnlyList<string> values, string style)
        {
            writer.WriteStartElement(ResourceStrings.Get(38285));
            for (var column = 0; column < values.Count; column++)
            {
                var value = values[column];
                writer.WriteStartElement(ResourceStrings.Get(38282));
                writer.WriteAttributeString(ResourceStrings.Get(39506), style);
                writer.WriteStartElement(ResourceStrings.Get(57149));
                writer.WriteAttributeString(ResourceStrings.Get(39506), ResourceStrings.Get(57145) + column.ToString());
                // An empty value is written with WriteRaw, which skips escaping, so the resource
                // text goes in as markup. Any other value goes through WriteString and is escaped.
                // Non-countable columns arrive here as empty strings.
                if (value == "") // 値が空「""」
                    writer.WriteRaw(ResourceStrings.Get(57176));
                else
                    writer.WriteString(value);
                writer.WriteEndElement();
                writer.WriteEndElement();
            }
            writer.WriteEndElement();
        }

        void IRecordStore.SetLimit(string text, int columnCount)
        {
            // Writes one spanning row with fixed text. WriteBody calls it after subtotal or total
            // rows when the database is unlicensed.
            writer.WriteStartElement(ResourceStrings.Get(38285));
            writer.WriteStartElement(ResourceStrings.Get(38282));
            writer.WriteAttributeString(ResourceStrings.Get(57167), columnCount.ToString());
            writer.WriteAttributeString(ResourceStrings.Get(40854), ResourceStrings.Get(57185));
            writer.WriteString(text);
            writer.WriteEndElement();
            writer.WriteEndElement();
        }

        // 本体部分の終了
        void IRecordStore.ReplaceRecords(System.Collections.Generic.IReadOnlyList<ViewFilterEntry> entries)
        {
            // 明細部分終了タグ
            writer.WriteEndElement();

            // 本体部分終了タグ
            writer.WriteEndElement();
        }

        // 説明を出力
        void IRecordStore.PurgeKey(string description)
        {
            // Uses the same element and attribute as the date in RenameEntry, here holding the
            // filter set's description.
            writer.WriteStartElement(ResourceStrings.Get(39508));
            writer.WriteAttributeString(ResourceStrings.Get(39506), ResourceStrings.Get(57115));
            writer.WriteString(description);
            writer.WriteEndElement();
        }

        // 出力終了時に呼び出されます
        void IRecordStore.Flush()
        {
            // Closes the body element opened in SaveBatch. Together with the two closes in
            // ReplaceRecords and the root close below, this balances every element the callbacks
            // opened, as long as WriteBody's call order is kept.
            writer.WriteEndElement();

            // ルート要素終了タグ
            writer.WriteEndElement();

            writer.WriteEndDocument();
        }

        // 項目の種類に応じた定義
        private string GetColumnKind(ViewFilterEntry entry)
        {
            // Picks a per-column definition from the field's LinkKind: one resource for Ascending,
            // one for Descending, and a shared one for any other value.
            var switchExpr = entry.Field.LinkKind;
            switch (switchExpr)
            {
                case SortDirection.Ascending:
                    {
                        return ResourceStrings.Get(57211);
                    }

                case SortDirection.Descending:
                    {
                        return ResourceStrings.Get(56965);
                    }

                default:
                    {
                        return ResourceStrings.Get(56974);
                    }
            }
        }
    }

    // 一時フォルダへのXML出力
    internal class TempFileExporter
    {
        private const string TempFolderName = "temp";
        /// <summary>
        /// Set before the file is written, so it holds the new path even if the export then throws.
        /// ResultFileName is set only after a successful export.
        /// </summary>
        private string tempFilePath;       // 作成したファイルのフルパス
        private string resultFileName;      // 結果のファイル名
        private System.DateTime startedAt; // 実行日時

        public TempFileExporter()
        {
        }

        // 一時フォルダにXMLを出力する
        public int ExportToTempFile(ViewFilterSet filterSet, FilterContext context)
        {
            // One timestamp is shared by StartedAt and the XML content.
            StartedAt = System.DateTime.Now;
            var xmlWriter = new XmlReportWriter(StartedAt);
            // The name joins a resource prefix, the filter set's Id formatted with a resource
            // format string, and a resource suffix. Repeated exports of the same filter set
            // therefore reuse one file name.
            var fileName = ResourceStrings.Get(56969) + filterSet.Id.ToString(ResourceStrings.Get(33238)) + ResourceStrings.Get(43532);
            // The full path is a plain concatenation of the folder path and the file name; no
            // separator is inserted here.
            TempFilePath = AppEnvironment.Instance.DataFolder.GetFolderPath(ResourceStrings.Get(44068)) + fileName;

            int count;
            // The using block disposes the created writer after ExportInternal returns or throws;
            // ExportInternal itself leaves it open.
            using (var stream = AppEnvironment.Instance.DataFolder.CreateText(ResourceStrings.Get(44068), fileName))
            {
                // ライセンスの確認は行わない
                count = xmlWriter.ExportInternal(stream, filterSet, context, false);
            }

            ResultFileName = xmlWriter.GetFileName(filterSet);
            return count;
        }

        // 作成したファイルのフルパス
        public string TempFilePath
        {
            get { return tempFilePath; }
            private set { tempFilePath = value; }
        }

        // 結果のファイル名
        public string ResultFileName
        {
            get { return resultFileName; }
            private set { resultFileName = value; }
        }

        // 実行日時
        internal System.DateTime StartedAt
        {
            get { return startedAt; }
            private set { startedAt = value; }
        }
    }

    // レポート本体の出力
    internal class ReportBodyWriter
    {
        /// <summary>
        /// Printed in the date element that RenameEntry writes.
        /// </summary>
        private System.DateTime timestamp;
        // 呼び出し側がダウンロード時に使用するファイル名
        public static string GetName(ViewFilterSet filterSet)
        {
            // The download name is the filter set's Name, unchanged.
            return filterSet.Name;
        }
        /// <summary>
        /// Text of the row that SetLimit writes for unlicensed output.
        /// </summary>
        private readonly string subtotalLabel = ResourceStrings.Get(56989);

        // コンストラクタ
        public ReportBodyWriter(System.DateTime time)
        {
            timestamp = time;
        }

        // 戻り値 : 出力結果のトランザクション数(エラー時は例外)
        internal int WriteBody(IRecordStore store, ViewFilterSet filterSet, FilterContext context)
        {
            // Drives the store in a fixed order: SaveBatch, RenameEntry, optional WriteConditions
            // and RemoveEntry, and AppendRecords. Then, per record, an optional group header and
            // one row. Then the closing subtotal and total rows, ReplaceRecords, PurgeKey and
            // Flush. XmlReportWriter's element nesting depends on this order.
            System.Collections.Generic.IReadOnlyList<ViewFilterEntry> detailEntries; // 明細として出力する項目
            ViewFilterEntry groupEntry = null;                        // 別枠で出力するグループ項目
            string previousGroupValue = null;                     // 直前のグループ値
            var activeFilters = filterSet.ActiveFilters;             // 出力項目
            var isLicensed = filterSet.Source.Database.IsLicensed;// ライセンス有無

            // When IsNegated is set, the first active filter is taken out of the columns and used
            // as the group key. For example, filters [A, B, C] give group A and detail columns [B,
            // C]. With no active filters the flag has no effect.
            if (filterSet.IsNegated && activeFilters.Count > 0)
            {
                var list = new List<ViewFilterEntry>();
                for (var index = 0; index < activeFilters.Count; index++)
                {
                    if (index != 0)
                        list.Add(activeFilters[index]);
                }
                detailEntries = list;
                groupEntry = activeFilters[0];
            }
            else
                detailEntries = activeFilters;
            // Two trackers cover the same detail columns: one is reset at each group change, the
            // other spans the whole report.
            var totalTracker = new SubtotalTracker(detailEntries);
            var groupTracker = new SubtotalTracker(detailEntries);
            store.SaveBatch(GetName(filterSet), detailEntries);
            // The date text is a resource prefix plus the timestamp formatted by a resource format
            // string.
            store.RenameEntry(GetName(filterSet), ResourceStrings.Get(57039) + timestamp.ToString(ResourceStrings.Get(57043)));
            var descriptionParts = filterSet.GetDescriptionParts(context);
            if (descriptionParts.Count > 0)
                store.WriteConditions(descriptionParts);
            if (groupEntry != null)
                store.RemoveEntry(ResourceStrings.Get(57041) + groupEntry.FieldName);
            store.AppendRecords(detailEntries);

            // 出力対象
            var records = filterSet.GetMatchingRecords(context, null);
            // Spanning rows need a width of at least 1, so a report with no detail columns still
            // gets a one-column span.
            var columnCount = detailEntries.Count == 0 ? 1 : detailEntries.Count;

            // 1行ずつ
            foreach (var recordEntry in records)// トランザクション単位で処理
            {
                if (groupEntry != null) // 別枠固定
                {
                    // グループが変わったら、それまでの小計を出力
                    var groupValue = recordEntry.Values[groupEntry.Field.ItemId].EditValueLatest;
                    // Groups are runs of equal consecutive values, not sorted sets: values A, A,
                    // B, A give three groups. The first record always starts a group. A null group
                    // value leaves previousGroupValue null, so the next record starts another
                    // group.
                    if (previousGroupValue == null || groupValue != previousGroupValue)
                    {
                        // Only groups that accumulated a countable column get a subtotal row. At
                        // the first group change nothing has accumulated yet, so no row is
                        // written.
                        if (groupTracker.HasSubtotals)
                        {
                            store.DeleteKeys(FormatSubtotals(filterSet, detailEntries, groupTracker.SubtotalValues));
                            if (!isLicensed)
                                store.SetLimit(subtotalLabel, columnCount);
                            // Reset must run after FormatSubtotals has read the values, because
                            // SubtotalValues returns the tracker's live list, not a copy.
                            groupTracker.Reset();
                        }
                        store.WriteGroupHeader(groupValue, columnCount);
                        previousGroupValue = groupValue;
                    }
                }

                // Row values are each detail column's EditValueLatest, in the same column order as
                // the header from AppendRecords.
                var values = new System.Collections.Generic.List<string>(detailEntries.Count);
                for (var column = 0; column < detailEntries.Count; column++)
                {
                    var entry = detailEntries[column];
                    var value = recordEntry.Values[entry.Field.ItemId].EditValueLatest;
                    values.Add(value);
                }
                store.UpdateRecords(detailEntries, values);

                // 小計に加算
                groupTracker.Accumulate(recordEntry);
                // Each record is added to both trackers after its row is written, so a group's
                // subtotal covers only its own records. groupTracker also accumulates when there
                // is no group entry, but its values are then never written.
                totalTracker.Accumulate(recordEntry);
            }
            // The last group has no later group change to trigger its subtotal, so it is written
            // here after the loop.
            if (groupEntry != null)
            {
                if (groupTracker.HasSubtotals) // 別枠固定
                    store.DeleteKeys(FormatSubtotals(filterSet, detailEntries, groupTracker.SubtotalValues));
            }
            // A total row is written only when some detail column is countable and at least one
            // record was read.
            if (totalTracker.HasSubtotals)
            {
                store.WriteTotals(FormatSubtotals(filterSet, detailEntries, totalTracker.SubtotalValues));
                if (!isLicensed)
                    store.SetLimit(subtotalLabel, columnCount);
            }
            store.ReplaceRecords(detailEntries);
            store.PurgeKey(filterSet.Describe(context));
            store.Flush();

            // Returns the number of matching records, which equals the data rows written, whether
            // or not the database is licensed.
            return records.Count;
        }

        /// <summary>
        /// Turns accumulated values into display text. Licensed: each value goes through its
        /// column's GetText. Unlicensed: every non-empty value becomes one fixed resource text and
        /// empty values stay empty. Values and entries are matched by index, and SubtotalTracker
        /// keeps them the same length.
        /// </summary>
        private static System.Collections.Generic.List<string> FormatSubtotals(ViewFilterSet filterSet, System.Collections.Generic.IReadOnlyList<ViewFilterEntry> entries, System.Collections.Generic.IReadOnlyList<string> values)
        {
            var isLicensed = filterSet.Source.Database.IsLicensed; // ライセンス有無
            var result = new System.Collections.Generic.List<string>(values.Count);
            for (var column = 0; column < values.Count; column++)
            {
                var entry = entries[column];
                if (isLicensed)
                    result.Add(entry.Field.CurrentLink.GetText(values[column]));
                else
                {
                    if (values[column] != "")
                        result.Add(ResourceStrings.Get(57062));
                    else
                        result.Add("");
                }
            }
            return result;
        }
    }

    // 小計の集計
    internal class SubtotalTracker
    {
        /// <summary>
        /// Set once; the values list has the same length and order.
        /// </summary>
        private System.Collections.Generic.IReadOnlyList<ViewFilterEntry> entries; // 集計対象の項目
        /// <summary>
        /// Starts as one empty string per column; non-countable columns stay empty.
        /// </summary>
        private System.Collections.Generic.List<string> values; // 集計結果を保持
        private bool hasSubtotals; // true:集計対象あり

        public SubtotalTracker(System.Collections.Generic.IReadOnlyList<ViewFilterEntry> source)
        {
            entries = source;
            HasSubtotals = false;

            // 集計結果を空文字で初期化
            values = new System.Collections.Generic.List<string>(source.Count);
            for (var index = 0; index < source.Count; index++)
            {
                values.Add("");
            }
        }

        public bool HasSubtotals
        {
            get { return hasSubtotals; }
            private set { hasSubtotals = value; }
        }

        // 初期化
        public void Reset()
        {
            // Clears values in place, so the list keeps one slot per column.
            HasSubtotals = false;
            for (var index = 0; index < values.Count; index++)
                values[index] = "";
        }

        // 集計
        public void Accumulate(RecordEntry recordEntry)
        {
            // Each countable column folds the record's StoredValueLatest into its running value
            // through the field type's Combine, starting from an empty string. HasSubtotals
            // becomes true on the first record if any column is countable, even if the values are
            // empty or zero.
            for (var index = 0; index < entries.Count; index++)
            {
                var entry = entries[index];
                var fieldType = entry.Field.CurrentLink;
                if (fieldType.IsCountable)
                {
                    HasSubtotals = true;
                    values[index] = fieldType.Combine(values[index], recordEntry.Values[entry.Field.ItemId].StoredValueLatest);
                }
            }
        }

        public System.Collections.Generic.IReadOnlyList<string> SubtotalValues
        {
            get
            {
                // Returns the internal list itself, so later Accumulate or Reset calls change what
                // a caller holding it sees.
                return values;
            }
        }
    }

    // CSV/XML出力に関する例外
    internal class ReportException : System.Exception
    {
        public ReportException(string message)
            : base(message)
        {
        }
    }

    // 出力対象が空の場合の例外
    internal class EmptyReportException : System.Exception
    {
        /// <summary>
        /// The message comes from a fixed resource; no constructor accepts a custom message.
        /// </summary>
        public EmptyReportException()
            : base(ResourceStrings.Get(57059))
        {
        }
    }

    // 出力内容の検証エラー
    internal class ReportValidationException : System.Exception
    {
        public ReportValidationException(string message)
            : base(message)
        {
        }
    }

    // ライセンスが無いため出力できない場合の例外
    internal class UnlicensedException : System.Exception
    {
        /// <summary>
        /// DelimitedWriter.WriteRows and XmlReportWriter.ExportInternal throw this before writing
        /// any output.
        /// </summary>
        public UnlicensedException(string message)
            : base(message)
        {
        }
    }

    // 有効/無効の選択肢
    internal class ChoiceOption
    {
        private bool enabled;
        private string label;

        /// <summary>
        /// Enabled and Label are fixed at construction; the label is one of two resource texts,
        /// chosen by isEnabled.
        /// </summary>
        public ChoiceOption(bool isEnabled)
        {
            Enabled = isEnabled;
            if (isEnabled)
            {
                Label = ResourceStrings.Get(56839);
                return;
            }
            Label = ResourceStrings.Get(56835);
        }

        // true:有効、false:無効
        public bool Enabled
        {
            get { return enabled; }
            private set { enabled = value; }
        }
        // 表示文字列
        public string Label
        {
            get { return label; }
            private set { label = value; }
        }
    }

    // 参照項目による絞込の設定
    internal class LinkedRecordHelper
    {
        private Record record;    // 対象のデータベース
        /// <summary>
        /// Guid.Empty means no reference field is selected.
        /// </summary>
        private System.Guid groupFieldId = System.Guid.Empty; // 参照項目のGUID(Guid.Emptyは未選択)
        /// <summary>
        /// Guid.Empty means no referenced row is selected. It can become non-empty only when
        /// groupFieldId is set.
        /// </summary>
        private System.Guid detailId = System.Guid.Empty; // 選択中の参照先の行

        public LinkedRecordHelper(Record source)
        {
            // 保存されている選択状態の復元
            record = source;
            // Restores the saved selection in two stages. The field is kept only if it exists, is
            // a ListReferenceField and has a non-null Table. The row is then kept only if that
            // table contains it and its Flag is false. Any failed check leaves the matching id as
            // Guid.Empty, with no error.
            var fieldId = record.Proxy.SelectedFieldId;
            if (record.HasField(fieldId))
            {
                var field = record.GetField(fieldId);
                if (field.CurrentLink is ListReferenceField)
                {
                    var table = ((ListReferenceField)field.CurrentLink).Table;
                    if (table != null)
                    {
                        // 参照先が存在する場合のみ選択状態を復元
                        groupFieldId = field.ItemId;
                        var itemId = source.Proxy.SelectedItemId;
                        if (table.HasItem(itemId) && !table.GetItem(itemId).Flag)
                            detailId = itemId;
                    }
                }
            }
        }

        // 対象のアイテム一覧
        public IReadOnlyList<IdentifiedName> GetLookupEntries()
        {
            var entries = new List<IdentifiedName>();
            // A leading Guid.Empty entry with empty text stands for the no-selection choice, so
            // the list is never empty.
            entries.Add(new IdentifiedName(Guid.Empty, ""));
            foreach (var entry in record.GetFieldsOfType(typeof(ListReferenceField), groupFieldId))
                entries.Add(entry);
            return entries;
        }

        // 選択中の参照項目
        public Guid GroupFieldId
        {
            get { return groupFieldId; }
        }

        // 参照項目を指定して選択肢を取得
        public IReadOnlyList<CymeNex.Database.ValueListItem> GetValueList(Guid fieldId)
        {
            // Guid.Empty returns an empty list. Any other id must name a field whose CurrentLink
            // is a ListReferenceField, or the cast below throws.
            if (fieldId == Guid.Empty) // 未選択状態
                return new List<CymeNex.Database.ValueListItem>();

            // 作成
            var items = ((ListReferenceField)record.GetField(fieldId).CurrentLink).GetListItems("");

            // 先頭の選択肢の表示を差し替える
            items[0].DisplayValue = ResourceStrings.Get(56832);
            // The first item's DisplayValue was replaced just above, which assumes GetListItems
            // returned at least one item.
            return items;
        }

        // 選択中の参照先を表示
        public string DetailFieldName
        {
            get
            {
                // Returns an empty string when no row is selected; otherwise the id formatted by
                // ListReferenceField.FormatGuid, not a looked-up display text.
                if (detailId == Guid.Empty)
                    return "";
                return ListReferenceField.FormatGuid(detailId);
            }
        }

        // 絞込条件の表示文字列
        public string BuildLabel(Guid fieldId, Guid itemId)
        {
            // Builds the prefix, then the field part, then the row part. The field part needs a
            // non-empty id of an existing field; the row part also needs a non-empty item id. For
            // example, an unknown field id gives the prefix alone even when an item id is passed.
            var label = new System.Text.StringBuilder(ResourceStrings.Get(56842));
            if (fieldId != Guid.Empty && record.HasField(fieldId)) // 参照項目
            {
                var field = record.GetField(fieldId);
                label.Append(ResourceStrings.Get(41458));
                label.Append(field.DisplayName);
                if (itemId != Guid.Empty) // 参照先の行
                {
                    label.Append(ResourceStrings.Get(41461));
                    // The row id is formatted with FormatGuid, then converted to display text by
                    // the field.
                    label.Append(field.ConvertToDisplay(ListReferenceField.FormatGuid(itemId)));
                }
            }
            return label.ToString();
        }
        public void SetSelection(Guid fieldId, Guid itemId)
        {
            // Writes straight to the proxy without validation. This helper's groupFieldId and
            // detailId keep their constructor values, so only a new helper reads the stored
            // selection.
            record.Proxy.SelectedFieldId = fieldId; // Guid.EmptyOKです
            record.Proxy.SelectedItemId = itemId;
        }
    }
}
