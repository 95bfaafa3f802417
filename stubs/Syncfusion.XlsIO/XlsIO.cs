// Stand-in for Syncfusion.XlsIO: the engine, workbook, style, sheet and cell calls that
// ExcelExportService makes, each handed on to ClosedXML so the saved file is a real spreadsheet.
using System;
using System.Collections.Generic;
using System.IO;
using ClosedXML.Excel;

namespace Syncfusion.XlsIO
{
    public enum ExcelVersion
    {
        Excel2016
    }

    public enum ExcelSaveType
    {
        SaveAsXLS
    }

    public interface IApplication
    {
        ExcelVersion DefaultVersion { get; set; }

        IWorkbooks Workbooks { get; }
    }

    public interface IWorkbooks
    {
        IWorkbook Create();
    }

    public interface IWorkbook
    {
        IStyles Styles { get; }

        IWorksheets Worksheets { get; }

        void SaveAs(Stream stream, ExcelSaveType saveType);

        void Close();
    }

    public interface IStyles
    {
        IStyle Add(string name);
    }

    public interface IStyle
    {
        IFont Font { get; }
    }

    public interface IFont
    {
        bool Bold { get; set; }
    }

    public interface IWorksheets
    {
        IWorksheet this[string name] { get; }

        IWorksheet Create(string name);

        void Remove(int index);
    }

    public interface IWorksheet
    {
        IRange Range { get; }

        void SetDefaultRowStyle(int firstRow, int lastRow, IStyle style);

        void AutofitColumn(int column);
    }

    public interface IRange
    {
        IRange this[int row, int column] { get; }

        string Value { get; set; }

        void FreezePanes();
    }

    public sealed class ExcelEngine : IDisposable
    {
        private readonly Application _application = new Application();

        public IApplication Excel => _application;

        public void Dispose()
        {
            _application.CloseAll();
        }
    }

    internal sealed class Application : IApplication, IWorkbooks
    {
        private readonly List<Workbook> _workbooks = new List<Workbook>();

        public ExcelVersion DefaultVersion { get; set; }

        public IWorkbooks Workbooks => this;

        /// <summary>
        /// A new workbook holds three empty sheets, Sheet1 to Sheet3, as XlsIO's does.
        /// </summary>
        public IWorkbook Create()
        {
            var workbook = new Workbook();
            _workbooks.Add(workbook);
            return workbook;
        }

        internal void CloseAll()
        {
            _workbooks.ForEach(x => x.Close());
            _workbooks.Clear();
        }
    }

    internal sealed class Workbook : IWorkbook, IStyles, IWorksheets
    {
        private readonly HashSet<(string Sheet, int Column)> _columnsToFit = new HashSet<(string, int)>();
        private XLWorkbook _book = new XLWorkbook();

        public Workbook()
        {
            for (var i = 1; i <= 3; i++)
            {
                _book.Worksheets.Add($"Sheet{i}");
            }
        }

        public IStyles Styles => this;

        public IWorksheets Worksheets => this;

        public IWorksheet this[string name] => new Worksheet(_book.Worksheet(name), _columnsToFit);

        public IStyle Add(string name) => new Style();

        public IWorksheet Create(string name) => new Worksheet(_book.Worksheets.Add(name), _columnsToFit);

        public void Remove(int index) => _book.Worksheet(index + 1).Delete();

        /// <summary>
        /// ClosedXML writes only the Open XML format, so every save type gives .xlsx bytes. Columns
        /// asked to autofit are fitted here, once each, after all their cells are written.
        /// </summary>
        public void SaveAs(Stream stream, ExcelSaveType saveType)
        {
            foreach (var (sheet, column) in _columnsToFit)
            {
                if (_book.TryGetWorksheet(sheet, out var worksheet))
                {
                    worksheet.Column(column).AdjustToContents();
                }
            }

            _book.SaveAs(stream);
        }

        public void Close()
        {
            _book?.Dispose();
            _book = null;
        }
    }

    internal sealed class Style : IStyle, IFont
    {
        public IFont Font => this;

        public bool Bold { get; set; }
    }

    internal sealed class Worksheet : IWorksheet
    {
        private readonly IXLWorksheet _sheet;
        private readonly HashSet<(string, int)> _columnsToFit;

        public Worksheet(IXLWorksheet sheet, HashSet<(string, int)> columnsToFit)
        {
            _sheet = sheet;
            _columnsToFit = columnsToFit;
        }

        public IRange Range => new Range(_sheet, null);

        public void SetDefaultRowStyle(int firstRow, int lastRow, IStyle style)
        {
            _sheet.Rows(firstRow, lastRow).Style.Font.Bold = style.Font.Bold;
        }

        public void AutofitColumn(int column) => _columnsToFit.Add((_sheet.Name, column));
    }

    internal sealed class Range : IRange
    {
        private readonly IXLWorksheet _sheet;
        private readonly IXLCell _cell;

        public Range(IXLWorksheet sheet, IXLCell cell)
        {
            _sheet = sheet;
            _cell = cell;
        }

        /// <summary>
        /// Rows and columns count from 1, as in XlsIO and ClosedXML alike.
        /// </summary>
        public IRange this[int row, int column] => new Range(_sheet, _sheet.Cell(row, column));

        /// <summary>
        /// A blank cell reads as an empty string; null writes a blank cell.
        /// </summary>
        public string Value
        {
            get => _cell.GetString();
            set => _cell.Value = value is null ? Blank.Value : value;
        }

        /// <summary>
        /// Freezes the rows above and the columns left of this cell.
        /// </summary>
        public void FreezePanes() => _sheet.SheetView.Freeze(_cell.Address.RowNumber - 1, _cell.Address.ColumnNumber - 1);
    }
}
