using Dapper.Contrib.Extensions;
using System;
namespace RelationshipDepict.Data
{
	/// <summary>
	///	银行账户信息
    ///</summary>
	[Table("t_rs_bankcarduserinfo")]
	public class t_rs_bankcarduserinfo : BaseInfo
	{
		/// <summary>
		/// Unlike most tables here, this one has no Taskid column.
		/// </summary>
		public string Accountname {get; set;}
		/// <summary>
		/// Balance below is decimal, while transaction amounts elsewhere are double.
		/// </summary>
		public string Account {get; set;}
		/// <summary>
		///	账户的可见卡(存折)卡号。
		///</summary>
		public string Bankcardnumber {get; set;}
		/// <summary>
		///	账户开户公司(银行)
		///</summary>
		public string Bankname {get; set;}
		/// <summary>
		///	账户开户日期
		///</summary>
		public DateTime Openaccountdate {get; set;}
		/// <summary>
		///	开户账户类型(BankCardType.xml)。包含银行卡、存折、电子钱包、有价证券账户、融资账户、对公账户、定期存款、保险账户、信用卡、房产账户、机动车账户、资金池账户、资产管理账户等
		///</summary>
		public string Openaccounttype {get; set;}
		/// <summary>
		///	开户账户卡种(BankCardType.xml)
		///</summary>
		public string Attribution {get; set;}
		/// <summary>
		///	账户的开户币种(CountryCurrency.xml)
		///</summary>
		public string Currency {get; set;}
		/// <summary>
		///	余额(额度)
		///</summary>
		public decimal Balance {get; set;}
		/// <summary>
		///	账户种类(BankCardType.xml)
		///</summary>
		public string Bankcardtype {get; set;}
		/// <summary>
		///	区分账户持有人，存折、银行卡、电子钱包、有价证券账户、保险等账户持有人类型
		///</summary>
		public string Cardtype {get; set;}
		/// <summary>
		///	账户的证件号码
		///</summary>
		public string Cardno {get; set;}
		/// <summary>
		///	账户的手机号
		///</summary>
		public string Phonenumber {get; set;}
		/// <summary>
		///	账户状态(AccountState.xml)
		///</summary>
		public string Accountstatus {get; set;}
		/// <summary>
		///	账户关闭日期
		///</summary>
		public DateTime Closeaccountdate {get; set;}
		/// <summary>
		///	电子钱包的代办人
		///</summary>
		public string Agentname {get; set;}
		/// <summary>
		///	电子钱包的代办人手机号
		///</summary>
		public string Agentphone {get; set;}
		/// <summary>
		///	电子钱包的代办人证件类型(IdentificationType.xml)
		///</summary>
		public string Agentidentificationtype {get; set;}
		/// <summary>
		///	电子钱包的代办人证件号码
		///</summary>
		public string Agencycardno {get; set;}
		/// <summary>
		///	对应中国工商银行的*   11. 查控账户信息查询(开户信息返回)等接口，不清楚其他情况编写。
		///</summary>
		public int Source {get; set;}
		/// <summary>
		///	备注
		///</summary>
		public string Remark {get; set;}
		/// <summary>
		///	预留变量1
		///</summary>
		public string Extend1 {get; set;}
		/// <summary>
		///	预留变量2
		///</summary>
		public string Extend2 {get; set;}
		/// <summary>
		///	预留变量3
		///</summary>
		public string Extend3 {get; set;}
		/// <summary>
		///	预留变量4
		///</summary>
		public string Extend4 {get; set;}
		/// <summary>
		///	预留变量5
		///</summary>
		public string Extend5 {get; set;}
		/// <summary>
		/// Not filled in by the shown data layer. Unset dates here, and Openaccountdate and
		/// Closeaccountdate above, are stored as DateTime.MinValue, since DateTime cannot be null.
		/// </summary>
		public DateTime Createtime {get; set;}
		public string Creator {get; set;}
		public DateTime Modifytime {get; set;}
		public string Modifier {get; set;}
	}
}
