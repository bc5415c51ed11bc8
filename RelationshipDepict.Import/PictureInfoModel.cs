/*
 * Carries one picture's bytes, anchor row and column span, generated file name, extension and
 * size, plus its chosen row position; position starts with HasPosition false, so an unplaced
 * picture is skipped.
 */
namespace RelationshipDepict.Import
{
    public class PictureInfoModel
    {
        public PictureInfoModel(int minRow, int maxRow, int minCol, int maxCol, byte[] pictureData)
        {
            this.MinRow = minRow;
            this.MaxRow = maxRow;
            this.MinCol = minCol;
            this.MaxCol = maxCol;
            this.PictureData = pictureData;
        }
        public int MinRow { get;  set; }
        public int MaxRow { get;  set; }
        public int MinCol { get;  set; }
        public int MaxCol { get;  set; }
        public byte[] PictureData { get; private set; }
        public string FileName { get; set; }
        public string Extension { get; set; }
        public long FileSize { get; set; }
        public PicPositionModel position { get; set; } = new PicPositionModel();
    }
}
