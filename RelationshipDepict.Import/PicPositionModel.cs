/*
 * Chooses the row a picture belongs to. CalculateAndAdd receives each spanned row's share of the
 * picture height and keeps the largest share that reaches coefficient (0.66) of the total, or the
 * only row when the picture spans one. HasPosition stays false until a row is kept.
 */
namespace RelationshipDepict.Import
{
    public class PicPositionModel
    {
        public double coefficient { get; } = 0.66;
        public int DataTableRowIndex { get; set; }
        public int DataTableColIndex { get; set; }
        public int RowIndex { get; set; }

        public int SheetIndex { get; set; }
       public double Height { get; private set; }
        public bool HasPosition { get; private set; }
        public bool CalculateAndAdd(double actualHeight, double actualTotalHeight, int rowIndex, int sheetIndex, bool onlyOneCell)
        {
            if (!onlyOneCell)
            {
                if( actualHeight < actualTotalHeight * coefficient)
                {
                    return false; 
                }

                if (actualHeight < Height)
                {
                    return false;
                }
            }
            
            this.Height = actualHeight;
            this.SheetIndex = sheetIndex;
            this.RowIndex = rowIndex;
            this.HasPosition = true;
            return true;
        }
    }
}
