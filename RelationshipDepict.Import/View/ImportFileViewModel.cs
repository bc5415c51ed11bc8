/*
 * Holds the state of one entry in the import list, which is a whole file or one sheet of a file
 * with several headers. It stores the path, detected headers, matched template and its details,
 * preview data, validation results and import counts, and each property raises a change
 * notification for the bound view. The reader is created lazily from FilePath on the first read of
 * FileReader and kept in ComFileReader, which other sheet entries of the same file can be given by
 * assignment. Disposing the entry disposes both the reader and the DataTable.
 */
using RelationshipDepict.Dto.Enum;
using System;
using System.Collections.ObjectModel;
using System.Data;
using Telerik.Windows.Controls;

namespace RelationshipDepict.Import.View
{
    /// <summary>
    /// 导入列表中的一个文件（多表头的文件每个工作表一项）
    /// </summary>
    public class ImportFileViewModel : ViewModelBase
    {
        /// <summary>
        /// 导入的数据类型，决定是否读取单元格中的图片
        /// </summary>
        public TemplateTypes dataType;

        public ImportFileViewModel()
        {
            // A new GUID per instance keeps Ids distinct even for two entries with the same path
            // and sheet, so added columns and deleted rows keyed on it don't mix.
            Id = Guid.NewGuid().ToString();
            // Set through the field, so no notification fires during construction; every new entry
            // starts editable.
            isEdit = true;
        }

        /// <summary>
        /// 文件项的标识，预览中添加的列和删除的行以它为键
        /// </summary>
        public string Id { get; private set; }

        /// <summary>
        /// 同一文件各工作表共用的读取器
        /// </summary>
        public IFileReader ComFileReader { get; set; }

        /// <summary>
        /// 文件读取器，首次使用时按文件类型创建；已有数据表（网页文件）时创建失败返回 null
        /// </summary>
        public IFileReader FileReader
        {
            get
            {
                // A reader is built only when none was assigned or cached and a path exists; with
                // a null or empty FilePath the getter returns null without trying.
                if (ComFileReader == null && !string.IsNullOrEmpty(FilePath))
                {
                    try
                    {
                        // The flag is true only for 人员模板 and PersonForThink, the two types whose
                        // cell images are read; every other dataType passes false.
                        ComFileReader = FileReaderFactory.CreatFileReader(FilePath, dataType == TemplateTypes.人员模板 || dataType == TemplateTypes.PersonForThink);
                    }
                    catch
                    {
                        // The failure is swallowed when a DataTable already holds the data, as for
                        // web files; ComFileReader then stays null and creation is tried again on
                        // the next read.
                        if (DataTable == null)
                        {
                            // With no DataTable there is nothing to fall back on, so the original
                            // exception is rethrown with its stack trace.
                            throw;
                        }
                    }
                }
                // Once set, the cached reader is returned even if FilePath changes later; a new
                // path needs ComFileReader cleared first.
                return ComFileReader;
            }
        }

        private string filePath;
        /// <summary>
        /// 文件路径
        /// </summary>
        public string FilePath
        {
            get { return filePath; }
            set
            {
                // Like every setter here, it raises the notification even when the new value
                // equals the old one.
                filePath = value;
                OnPropertyChanged("FilePath");
            }
        }

        private string fileName;
        /// <summary>
        /// 文件名
        /// </summary>
        public string FileName
        {
            get { return fileName; }
            set
            {
                fileName = value;
                OnPropertyChanged("FileName");
            }
        }

        private string sheet;
        /// <summary>
        /// 工作表
        /// </summary>
        public string Sheet
        {
            get { return sheet; }
            set
            {
                sheet = value;
                OnPropertyChanged("Sheet");
            }
        }

        /// <summary>
        /// Replacing the collection raises Sheets; adding or removing sheets raises the
        /// collection's own events instead.
        /// </summary>
        private ObservableCollection<ExcelSheet> sheets;
        /// <summary>
        /// 文件中的工作表
        /// </summary>
        public ObservableCollection<ExcelSheet> Sheets
        {
            get { return sheets; }
            set
            {
                sheets = value;
                OnPropertyChanged("Sheets");
            }
        }

        private TableHeaderIndex headerIndex;
        /// <summary>
        /// 识别到的表头
        /// </summary>
        public TableHeaderIndex HeaderIndex
        {
            get { return headerIndex; }
            set
            {
                headerIndex = value;
                OnPropertyChanged("HeaderIndex");
            }
        }

        private int dataRows;
        /// <summary>
        /// 数据行数
        /// </summary>
        public int DataRows
        {
            get { return dataRows; }
            set
            {
                dataRows = value;
                OnPropertyChanged("DataRows");
            }
        }

        /// <summary>
        /// Besides holding the data, a non-null table decides whether FileReader tolerates a reader
        /// failure, so for web files it must be set before FileReader is first read.
        /// </summary>
        private DataTable dataTable;
        /// <summary>
        /// 预览或从网页文件读出的数据
        /// </summary>
        public DataTable DataTable
        {
            get { return dataTable; }
            set
            {
                dataTable = value;
                OnPropertyChanged("DataTable");
            }
        }

        private MapTemplate template;
        /// <summary>
        /// 匹配到的模板
        /// </summary>
        public MapTemplate Template
        {
            get { return template; }
            set
            {
                template = value;
                OnPropertyChanged("Template");
            }
        }

        private string templateName;
        /// <summary>
        /// 模板名称
        /// </summary>
        public string TemplateName
        {
            get { return templateName; }
            set
            {
                templateName = value;
                OnPropertyChanged("TemplateName");
            }
        }

        private string templateRemark;
        /// <summary>
        /// 模板备注
        /// </summary>
        public string TemplateRemark
        {
            get { return templateRemark; }
            set
            {
                templateRemark = value;
                OnPropertyChanged("TemplateRemark");
            }
        }

        private string templateOrigin;
        /// <summary>
        /// 模板来源
        /// </summary>
        public string TemplateOrigin
        {
            get { return templateOrigin; }
            set
            {
                templateOrigin = value;
                OnPropertyChanged("TemplateOrigin");
            }
        }

        private string templateArea;
        /// <summary>
        /// 模板地区
        /// </summary>
        public string TemplateArea
        {
            get { return templateArea; }
            set
            {
                templateArea = value;
                OnPropertyChanged("TemplateArea");
            }
        }

        /// <summary>
        /// A new entry holds 0 here, not -1; a caller must set -1 to mark the type as undecided.
        /// </summary>
        private int templateType;
        /// <summary>
        /// 模板类型，-1 为未定
        /// </summary>
        public int TemplateType
        {
            get { return templateType; }
            set
            {
                templateType = value;
                OnPropertyChanged("TemplateType");
            }
        }

        /// <summary>
        /// Held as object; only replacing the whole value raises a notification, changes inside it
        /// do not.
        /// </summary>
        private object mapExtend;
        /// <summary>
        /// 预览中编辑的扩展映射（交易方向、LAC进制）
        /// </summary>
        public object MapExtend
        {
            get { return mapExtend; }
            set
            {
                mapExtend = value;
                OnPropertyChanged("MapExtend");
            }
        }

        /// <summary>
        /// FileState and FileMatchState are separate fields; nothing here keeps the two consistent.
        /// </summary>
        private FileStateTypes fileState;
        /// <summary>
        /// 文件状态
        /// </summary>
        public FileStateTypes FileState
        {
            get { return fileState; }
            set
            {
                fileState = value;
                OnPropertyChanged("FileState");
            }
        }

        private FileMatchState fileMatchState;
        /// <summary>
        /// 匹配状态
        /// </summary>
        public FileMatchState FileMatchState
        {
            get { return fileMatchState; }
            set
            {
                fileMatchState = value;
                OnPropertyChanged("FileMatchState");
            }
        }

        private string message;
        /// <summary>
        /// 提示信息
        /// </summary>
        public string Message
        {
            get { return message; }
            set
            {
                message = value;
                OnPropertyChanged("Message");
            }
        }

        /// <summary>
        /// Showing and enabling the submit action are independent flags, so the action can be
        /// visible yet disabled.
        /// </summary>
        private bool isShowSubmitTemplate;
        /// <summary>
        /// 是否显示提交模板
        /// </summary>
        public bool IsShowSubmitTemplate
        {
            get { return isShowSubmitTemplate; }
            set
            {
                isShowSubmitTemplate = value;
                OnPropertyChanged("IsShowSubmitTemplate");
            }
        }

        private bool isEnableSubmitTemplate;
        /// <summary>
        /// 提交模板是否可用
        /// </summary>
        public bool IsEnableSubmitTemplate
        {
            get { return isEnableSubmitTemplate; }
            set
            {
                isEnableSubmitTemplate = value;
                OnPropertyChanged("IsEnableSubmitTemplate");
            }
        }

        /// <summary>
        /// Starts true from the constructor; nothing in this class clears it, so whoever finishes
        /// the import must set it to false.
        /// </summary>
        private bool isEdit;
        /// <summary>
        /// 是否还可调整（导入后不可）
        /// </summary>
        public bool IsEdit
        {
            get { return isEdit; }
            set
            {
                isEdit = value;
                OnPropertyChanged("IsEdit");
            }
        }

        /// <summary>
        /// HasInValidData and InValidDataMessage are set separately; clearing the flag leaves the
        /// old message in place.
        /// </summary>
        private bool hasInValidData;
        /// <summary>
        /// 是否有未通过校验的数据
        /// </summary>
        public bool HasInValidData
        {
            get { return hasInValidData; }
            set
            {
                hasInValidData = value;
                OnPropertyChanged("HasInValidData");
            }
        }

        private string inValidDataMessage;
        /// <summary>
        /// 校验信息
        /// </summary>
        public string InValidDataMessage
        {
            get { return inValidDataMessage; }
            set
            {
                inValidDataMessage = value;
                OnPropertyChanged("InValidDataMessage");
            }
        }

        private string importNo;
        /// <summary>
        /// 导入批次号
        /// </summary>
        public string ImportNo
        {
            get { return importNo; }
            set
            {
                importNo = value;
                OnPropertyChanged("ImportNo");
            }
        }

        /// <summary>
        /// TotalCount, ValidCount, InsertCount and RepeatCount are plain fields; nothing here
        /// derives one from another or checks that their sums agree.
        /// </summary>
        private int totalCount;
        /// <summary>
        /// 总行数
        /// </summary>
        public int TotalCount
        {
            get { return totalCount; }
            set
            {
                totalCount = value;
                OnPropertyChanged("TotalCount");
            }
        }

        private int validCount;
        /// <summary>
        /// 校验通过的行数
        /// </summary>
        public int ValidCount
        {
            get { return validCount; }
            set
            {
                validCount = value;
                OnPropertyChanged("ValidCount");
            }
        }

        private int insertCount;
        /// <summary>
        /// 实际导入的行数
        /// </summary>
        public int InsertCount
        {
            get { return insertCount; }
            set
            {
                insertCount = value;
                OnPropertyChanged("InsertCount");
            }
        }

        private int repeatCount;
        /// <summary>
        /// 重复的行数
        /// </summary>
        public int RepeatCount
        {
            get { return repeatCount; }
            set
            {
                repeatCount = value;
                OnPropertyChanged("RepeatCount");
            }
        }

        /// <summary>
        /// 只查看（模板管理中查看模板时），取消不需确认
        /// </summary>
        public bool IsReadOnly { get; set; }

        /// <summary>
        /// 预览中设置的出入账识别是否有效
        /// </summary>
        public bool VerifyMapExtend { get; set; }

        /// <summary>
        /// Base cleanup runs first, then the reader and the table; because ComFileReader can be
        /// shared by sheet entries of one file, disposing any one of them disposes the reader the
        /// others still hold.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);
            // Null when no reader was ever created or creation failed with a DataTable present, so
            // nothing is disposed then.
            ComFileReader?.Dispose();
            // The table is disposed but the property keeps the reference, and no change
            // notification is raised.
            DataTable?.Dispose();
        }
    }
}
