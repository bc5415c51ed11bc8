/*
 * Converts a WeChat transaction sheet into WXBillDto records, reading each column through the bill
 * handler base's template lookups. Rows are processed in parallel, and each worker builds one
 * entity. The worker normalises amounts and balances and corrects the direction of self-transfers.
 * It rejects rows whose direction does not match or whose amount is zero, then computes the
 * duplicate-detection hashes and adds the entity to a concurrent bag. Per-row messages go to a
 * local StringBuilder under a lock and are copied into the caller's log once the parallel loop
 * ends.
 */
using RelationshipDepict.Dto;
using RelationshipDepict.Dto.Enum;
using RelationshipDepict.Import.Common;
using RelationshipDepict.Import.View;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Text;
using System.Threading.Tasks;

namespace RelationshipDepict.Import.ImportHandlers
{
    public class WXBillImportHandler : BaseBillImportHandler
    {
        public override TemplateTypes Template => TemplateTypes.微信流水模板;

        private MapTemplate currentTemplate;

        /// <summary>
        /// Only delegates to the base initialisation.
        /// </summary>
        public override void InitParams()
        {
            base.InitParams();
        }

        public override List<ImportBase> Convert(ImportFileViewModel file, string importNo, ref StringBuilder strLog)
        {
            #region 读取数据

            // TotalCount counts every data row, including rows rejected later.
            DataTable dataTable = file.FileReader.GetDataTable(file.Sheet, file.HeaderIndex.RowIndex, 0, -1);
            file.TotalCount = dataTable.Rows.Count;

            AddNewColums(dataTable, file.Id);

            // A sheet is treated as an official bill when any of the three named headers is
            // present. For such sheets every money value below is divided by 100, so 1250 becomes
            // 12.5; other layouts keep their values as read.
            bool isOfficalBill = (dataTable.Columns.Contains("用户ID") || dataTable.Columns.Contains("发送方") || dataTable.Columns.Contains("接收方"));

            ConcurrentBag<ImportBase> importWXs = new ConcurrentBag<ImportBase>();

            // Rows go through AsParallel into Parallel.ForEach and are handled concurrently. For
            // that reason results go into a ConcurrentBag, the log is written under lock, and the
            // returned list need not follow sheet order.
            var rows = dataTable.Rows.Cast<DataRow>().AsParallel();
            StringBuilder log = new StringBuilder();
            System.Threading.Tasks.Parallel.ForEach(rows, (row) =>
            {
                try
                {
                    WXBillDto entity = new WXBillDto();
                    entity.Id = Guid.NewGuid().ToString();
                    entity.TaskId = TaskId;
                    entity.ImportNo = importNo;
                    // Square brackets are trimmed from the ends only, so "[abc]" becomes "abc"
                    // while inner brackets stay.
                    entity.AccountId = GetCellStringValueByTemplate(file.Template, row, "AccountId").Trim(new char[] { '[', ']' });   //交易账号
                    entity.TradeNo = GetCellStringValueByTemplate(file.Template, row, "TradeNo").Trim(new char[] { '[', ']' }); //交易流水号
                    entity.InIdentifying = GetCellStringValueByTemplate(file.Template, row, "InIdentifying");  //交易"出\入"标志
                    entity.TradeWay = GetCellStringValueByTemplate(file.Template, row, "TradeWay");  //交易方式
                    var tradeMoney = GetCellDoubleValueByTemplate(file.Template, row, "TradeMoney");  //交易金额
                    entity.TradeMoney = isOfficalBill ? tradeMoney / 100 : tradeMoney;
                    var balance = GetCellDoubleValueByTemplate(file.Template, row, "Balance");  //交易后余额（注意原始账单中对方账号余额在账号余额下）
                    entity.Balance = isOfficalBill ? balance / 100 : balance;
                    entity.OrginalTradeDate = GetCellDateTimeValueByTemplate(file.Template, row, "OrginalTradeDate");  //原始交易时间（成功时间）
                    entity.BankType = GetCellStringValueByTemplate(file.Template, row, "BankType");  //资金类型（如银行卡、红包余额、余额宝）
                    entity.TradeDescribe = GetCellStringValueByTemplate(file.Template, row, "TradeDescribe"); //交易描述
                    entity.PayName = GetCellStringValueByTemplate(file.Template, row, "PayName");  //交易对手（其他账户主体）   //以此为准
                    entity.AccountNumber = GetCellStringValueByTemplate(file.Template, row, "AccountNumber");   //账号
                    entity.AccountName = GetCellStringValueByTemplate(file.Template, row, "AccountName");  //账号姓名
                    entity.OtherAccountNumber = GetCellStringValueByTemplate(file.Template, row, "OtherAccountNumber");   //对方账号
                    entity.OtherAccountName = GetCellStringValueByTemplate(file.Template, row, "OtherAccountName"); //对方姓名
                    entity.BillNo = GetCellStringValueByTemplate(file.Template, row, "BillNo");  //交易单号
                    entity.BankOutSideBillNo = GetCellStringValueByTemplate(file.Template, row, "BankOutSideBillNo");  //微信支付单号

                    // When the counterparty account column is empty, the counterparty name fills
                    // it. That lets the self-transfer comparisons below still match on that value.
                    if (string.IsNullOrEmpty(entity.OtherAccountNumber))
                    {
                        entity.OtherAccountNumber = entity.PayName;
                    }

                    var otherbalance = GetCellDoubleValueByTemplate(file.Template, row, "OtherBalance");  //对方账户交易后余额
                    entity.OtherBalance = isOfficalBill ? otherbalance / 100 : otherbalance;

                    // When the account id equals the counterparty and the counterparty balance is
                    // 0, the balance is moved to OtherBalance and Balance is set to 0.
                    if (entity.AccountId == entity.OtherAccountNumber && entity.OtherBalance == 0)
                    {
                        entity.OtherBalance = entity.Balance;
                        entity.Balance = 0;
                    }

                    // AccountNumber falls back to AccountId because the hashes below are built
                    // from it.
                    if (string.IsNullOrEmpty(entity.AccountNumber))
                    {
                        entity.AccountNumber = entity.AccountId;
                    }

                    var sendMoney = GetCellDoubleValueByTemplate(file.Template, row, "SendMoney");  //发送金额
                    entity.SendMoney = isOfficalBill ? sendMoney / 100 : sendMoney;
                    var reMonye = GetCellDoubleValueByTemplate(file.Template, row, "ReMoney");  //退回金额
                    entity.ReMoney = isOfficalBill ? reMonye / 100 : reMonye;
                    entity.ReDate = GetCellDateTimeValueByTemplate(file.Template, row, "ReDate");  //退回时间
                    entity.BankNo = GetCard(file.Template, row, "BankNo");  //开户行账号
                    entity.BankCard = GetCard(file.Template, row, "BankCard");  //银行卡号

                    // The helper reports through the out flag whether the row's direction matched.
                    // On a mismatch the row is logged with its first-column value plus one and
                    // skipped; return leaves only this row's lambda.
                    var getCommonTradeDirection = true;
                    entity.TradeDirection = GetTradeDirection(file.Template, row, out getCommonTradeDirection);  //交易方向（True为收入）
                    if (!getCommonTradeDirection)
                    {
                        lock (log)
                        {
                            log.AppendLine(string.Format("数据行{0}交易方向不匹配，校验不通过！", int.Parse(row[0].ToString()) + 1));
                        }
                        return;
                    }

                    //如果转出转入账户和交易对手主体一样，会出现双向箭头，需修改交易方向
                    if (!string.IsNullOrEmpty(entity.AccountId)
                        && entity.AccountId == entity.OtherAccountNumber)
                    {
                        entity.TradeDirection = entity.TradeDirection ? false : true;
                        entity.InIdentifying = entity.InIdentifying.Contains("出") ? entity.InIdentifying.Replace("出", "入") :
                                    entity.InIdentifying.Replace("入", "出");
                    }

                    // The zero check runs after the /100 scaling and before Math.Abs. Negative
                    // amounts therefore pass, and only an exact 0 rejects the row.
                    if (entity.TradeMoney == 0)
                    {
                        lock (log)
                        {
                            log.AppendLine(string.Format("数据行{0}无交易金额，校验不通过！", int.Parse(row[0].ToString()) + 1));
                        }
                        return;
                    }

                    // ReDate is used only when it is present and its year is after 1970. Otherwise
                    // the original trade time is used.
                    entity.TradeDate = entity.ReDate.HasValue && entity.ReDate.Value.Year > 1970 ? entity.ReDate.Value : entity.OrginalTradeDate;  //有退回时间的，取最新时间
                    // Both hashes come from the same seven-part string: the two account hashes,
                    // balance, date, amount, refund, trade number and description. The values are
                    // taken before the Math.Abs calls below, so a sign difference gives different
                    // hashes.
                    entity.EqualHash = string.Format("{0}&{1}&{2}&{3}&{4}&{5}&{6}", entity.AccountNumber.GetHashCode().ToString() + entity.OtherAccountNumber.GetHashCode().ToString(), entity.Balance, entity.TradeDate, entity.TradeMoney, entity.ReMoney, entity.TradeNo, entity.TradeDescribe).GetHashCode();
                    entity.MD5 = Miverio.IA.Infrastructure.Core.StringHelper.GetMD5Hash(string.Format("{0}&{1}&{2}&{3}&{4}&{5}&{6}", entity.AccountNumber.GetHashCode().ToString() + entity.OtherAccountNumber.GetHashCode().ToString(), entity.Balance, entity.TradeDate, entity.TradeMoney, entity.ReMoney, entity.TradeNo, entity.TradeDescribe));

                    // Amounts are stored as magnitudes, and TradeDirection carries the direction.
                    entity.TradeMoney = Math.Abs(entity.TradeMoney);
                    entity.SendMoney = Math.Abs(entity.SendMoney);
                    entity.ReMoney = Math.Abs(entity.ReMoney);
                    // MoneyCNY takes the refund amount when it is positive and the trade amount
                    // otherwise; ReMoney 5 with TradeMoney 20 gives 5.
                    entity.MoneyCNY = entity.ReMoney > 0 ? entity.ReMoney : entity.TradeMoney; //"CNY"对交易币种"人民币"的标识
                    entity.PayShopNo = GetCellStringValueByTemplate(file.Template, row, "PayShopNo");  //商户号
                    entity.Currency = GetCellStringValueByTemplate(file.Template, row, "Currency");  //币种
                    entity.PayBankOrgNo = GetCellStringValueByTemplate(file.Template, row, "PayBankOrgNo");  //支付机构号
                    entity.PayBankName = GetCellStringValueByTemplate(file.Template, row, "PayBankName");  //支付机构名称
                    entity.PayBankCard = GetCellStringValueByTemplate(file.Template, row, "PayBankCard");  //支付银行卡
                    entity.ReceiveBankOrgNo = GetCellStringValueByTemplate(file.Template, row, "ReceiveBankOrgNo");  //收款机构号
                    entity.ReceiveBankName = GetCellStringValueByTemplate(file.Template, row, "ReceiveBankName");  //收款机构名称
                    entity.ReceiveBankCard = GetCellStringValueByTemplate(file.Template, row, "ReceiveBankCard");  //收款银行卡
                    entity.POSNo = GetCellStringValueByTemplate(file.Template, row, "POSNo");  //终端号
                    entity.TradeEquipmentType = GetCellStringValueByTemplate(file.Template, row, "TradeEquipmentType");  //交易设备类型
                    entity.TradeIP = GetCellStringValueByTemplate(file.Template, row, "TradeIP");  //交易IP
                    entity.TradeMAC = GetCellStringValueByTemplate(file.Template, row, "TradeMAC");  //交易MAC
                    entity.TradeLNG = GetCellStringValueByTemplate(file.Template, row, "TradeLNG");  //交易经度
                    entity.TradeLAT = GetCellStringValueByTemplate(file.Template, row, "TradeLAT");  //交易纬度
                    entity.TradeEquipmentNo = GetCellStringValueByTemplate(file.Template, row, "TradeEquipmentNo");  //交易设备识别码
                    entity.Remark = GetCellStringValueByTemplate(file.Template, row, "Remark");  //备注
                    entity.Extend1 = GetCellStringValueByTemplate(file.Template, row, "Extend1"); //原始账单状态
                    entity.Extend2 = GetCellStringValueByTemplate(file.Template, row, "Extend2");  //原始账单分类
                    entity.Extend3 = GetCellStringValueByTemplate(file.Template, row, "Extend3");  //原始备注列4
                    entity.Extend4 = GetCellStringValueByTemplate(file.Template, row, "Extend4");  //原始备注列5

                    importWXs.Add(entity);
                }
                catch (Exception ex)
                {
                    // An exception keeps only its message, without a row number, and the row is
                    // left out of the result.
                    lock (log)
                    {
                        log.AppendLine(ex.Message);
                    }
                }
            });

            // This copy runs after Parallel.ForEach returns, so every worker has finished writing
            // to the local log.
            strLog.AppendLine(log.ToString());
            return importWXs.ToList();

            #endregion 读取数据
        }
    }
}
