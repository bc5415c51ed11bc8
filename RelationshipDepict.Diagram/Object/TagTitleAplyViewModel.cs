/*
 * Describes a tag applied to a diagram object and converts it to and from TagTitleAplyDto field by
 * field. Title drives the displayed Content, and ColorCode is a second name for Color over the
 * same storage.
 */
using RelationshipDepict.Dto;
using System;
using Telerik.Windows.Controls;

namespace RelationshipDepict.Diagram.Object
{
    /// <summary>
    /// 对象上应用的标签
    /// </summary>
    public class TagTitleAplyViewModel : ViewModelBase
    {
        public string Id { get; set; }

        private string _Title;
        /// <summary>
        /// 标签名称
        /// </summary>
        public string Title
        {
            get { return _Title; }
            // Also raises Content, since Content only reads Title.
            set { _Title = value; OnPropertyChanged("Title"); OnPropertyChanged("Content"); }
        }

        /// <summary>
        /// 显示的内容，即标签名称
        /// </summary>
        public string Content
        {
            get { return Title; }
        }

        public int TitleType { get; set; }
        public string Creater { get; set; }
        public int Sequence { get; set; }
        public string Color { get; set; }

        /// <summary>
        /// 标签颜色
        /// </summary>
        public string ColorCode
        {
            // Reads and writes Color directly, with no change notification under either name.
            get { return Color; }
            set { Color = value; }
        }
        public string SortKey { get; set; }
        public DateTime UpdateTime { get; set; }
        public int BusType { get; set; }
        public int ObjectType { get; set; }
        public string TaskId { get; set; }
        public string TagValue { get; set; }

        public TagTitleAplyDto MapToDto()
        {
            // Copies all twelve fields, so the DTO holds the same string references as the model.
            return new TagTitleAplyDto
            {
                Id = Id,
                Title = Title,
                TitleType = TitleType,
                Creater = Creater,
                Sequence = Sequence,
                Color = Color,
                SortKey = SortKey,
                UpdateTime = UpdateTime,
                BusType = BusType,
                ObjectType = ObjectType,
                TaskId = TaskId,
                TagValue = TagValue,
            };
        }

        public static TagTitleAplyViewModel MapToModel(TagTitleAplyDto dto)
        {
            // A null DTO maps to a null model rather than an empty one, so callers that add the
            // result to a collection can receive null items.
            if (dto == null) return null;
            // Title is set through its setter here, which raises notifications before any listener
            // can be attached.
            return new TagTitleAplyViewModel
            {
                Id = dto.Id,
                Title = dto.Title,
                TitleType = dto.TitleType,
                Creater = dto.Creater,
                Sequence = dto.Sequence,
                Color = dto.Color,
                SortKey = dto.SortKey,
                UpdateTime = dto.UpdateTime,
                BusType = dto.BusType,
                ObjectType = dto.ObjectType,
                TaskId = dto.TaskId,
                TagValue = dto.TagValue,
            };
        }
    }
}
