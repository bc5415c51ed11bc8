using Dapper.Contrib.Extensions;
using System;
namespace RelationshipDepict.Data
{
	/// <summary>
	///	临时表，不需要关联多个表时用，数据从这个表中获取
    ///</summary>
	[Table("t_rs_bankcarddetails_temp")]
	public class t_rs_bankcarddetails_temp : BaseInfo
	{
		/// <summary>
		/// Mirrors t_rs_bankcarddetails field for field, so BulkInsert lists the same columns for
		/// both. Value-type fields cannot be null: an unset DateTime is written as
		/// DateTime.MinValue and unset numbers as 0. Equalhash and Notimeequalhash are long,
		/// Tradedirection and Isrepeat are byte, so they range 0 to 255.
		/// </summary>
		public string Taskid {get; set;}
		/// <summary>
		///	交易时间
		///</summary>
		public DateTime Tradedate {get; set;}
		/// <summary>
		///	交易机构名称
		///</summary>
		public string Tradebankname {get; set;}
		/// <summary>
		///	交易机构代码
		///</summary>
		public string Tradebankno {get; set;}
		/// <summary>
		///	账户的核心账号
		///</summary>
		public string Masteraccount {get; set;}
		/// <summary>
		///	账户的可见卡卡号
		///</summary>
		public string Bankcardnumber {get; set;}
		/// <summary>
		///	账户的实体账号
		///</summary>
		public string Accountnumber {get; set;}
		/// <summary>
		///	账户的账户户名
		///</summary>
		public string Accountname {get; set;}
		/// <summary>
		///	账户的证件号码
		///</summary>
		public string Cardno {get; set;}
		/// <summary>
		///	交易对方开户机构名
		///</summary>
		public string Otherbankname {get; set;}
		/// <summary>
		///	交易对方开户机构代码
		///</summary>
		public string Otherbankno {get; set;}
		/// <summary>
		///	交易对方账户实体账号
		///</summary>
		public string Otheraccountnumber {get; set;}
		/// <summary>
		///	交易对方账户户名
		///</summary>
		public string Otheraccountname {get; set;}
		/// <summary>
		///	交易对方账户证件号码
		///</summary>
		public string Othercardno {get; set;}
		/// <summary>
		///	传入标志
		///</summary>
		public string Inidentifying {get; set;}
		/// <summary>
		///	现金标志,交易类型
		///</summary>
		public string Cashidentifying {get; set;}
		/// <summary>
		///	交易币种
		///</summary>
		public string Currency {get; set;}
		/// <summary>
		///	交易金额
		///</summary>
		public double Trademoney {get; set;}
		/// <summary>
		///	交易金额美元折算金额
		///</summary>
		public double Moneyusa {get; set;}
		/// <summary>
		///	交易金额人名币折算金额
		///</summary>
		public double Moneycny {get; set;}
		/// <summary>
		///	交易后余额
		///</summary>
		public double Balance {get; set;}
		/// <summary>
		///	对方账户交易余额
		///</summary>
		public double Otherbalance {get; set;}
		/// <summary>
		///	代办人证件号码
		///</summary>
		public string Agencycardno {get; set;}
		/// <summary>
		///	流水号
		///</summary>
		public string Tradeno {get; set;}
		/// <summary>
		///	支出业务名称
		///</summary>
		public string Busname {get; set;}
		/// <summary>
		///	对冲标志(Y-对冲，N-非)
		///</summary>
		public string Reverseidentifying {get; set;}
		/// <summary>
		///	跨境标识(Y-是，N-否)
		///</summary>
		public string Crossidentifying {get; set;}
		/// <summary>
		///	交易地址
		///</summary>
		public string Tradeaddress {get; set;}
		/// <summary>
		///	附言
		///</summary>
		public string Tradedescribe {get; set;}
		/// <summary>
		///	交易ip
		///</summary>
		public string Tradeip {get; set;}
		/// <summary>
		///	ATM编号
		///</summary>
		public string Atmno {get; set;}
		/// <summary>
		///	ATM所属行
		///</summary>
		public string Atmbank {get; set;}
		/// <summary>
		///	交易MAC
		///</summary>
		public string Trademac {get; set;}
		/// <summary>
		///	交易方式
		///</summary>
		public string Tradeway {get; set;}
		/// <summary>
		///	等标比较HASH
		///</summary>
		public long Equalhash {get; set;}
		/// <summary>
		///	1-收入 2-支出,交易方向
		///</summary>
		public byte Tradedirection {get; set;}
		/// <summary>
		///	等标比较非时间部分HASH
		///</summary>
		public long Notimeequalhash {get; set;}
		/// <summary>
		///	文件导入批次号
		///</summary>
		public string Importno {get; set;}
		/// <summary>
		///	是否重复
		///</summary>
		public byte Isrepeat {get; set;}
		/// <summary>
		///	异常标识，多个英文逗号分隔(IF02-相同卡号、账户名称、账户账号、交易机构及编码的流水超过3条)
		///</summary>
		public string Flag {get; set;}
		/// <summary>
		///	备注
		///</summary>
		public string Remark {get; set;}
		/// <summary>
		///	预留字段
		///</summary>
		public string Extend1 {get; set;}
		/// <summary>
		///	预留字段
		///</summary>
		public string Extend2 {get; set;}
		/// <summary>
		///	预留字段
		///</summary>
		public string Extend3 {get; set;}
		/// <summary>
		///	预留字段
		///</summary>
		public string Extend4 {get; set;}
		/// <summary>
		///	预留字段
		///</summary>
		public string Extend5 {get; set;}
		/// <summary>
		///	创建时间
		///</summary>
		public DateTime Createtime {get; set;}
		/// <summary>
		///	创建人
		///</summary>
		public string Creator {get; set;}
		/// <summary>
		///	修改时间
		///</summary>
		public DateTime Modifytime {get; set;}
		/// <summary>
		///	修改人
		///</summary>
		public string Modifier {get; set;}
	}
}
