/*
 * Declares empty marker interfaces, each tying IDataHandler to one row DTO type, so a handler can
 * be requested by that interface alone.
 */
using RelationshipDepict.Dto;

namespace RelationshipDepict.Business
{
    /// <summary>
    /// The import handlers ImportProcessFactory resolves by the type of the rows it is handed.
    /// </summary>
    public interface IImportBankBillDataHandler : IDataHandler<BankBillDataDto>
    {
    }

    public interface IImportMobileDataHandler : IDataHandler<MobileDataDto>
    {
    }

    public interface IImportOpenAccountDataHandler : IDataHandler<OpenAccountDataDto>
    {
    }

    public interface IImportPersonDataHandler : IDataHandler<PersonDataDto>
    {
    }

    public interface IImportBaseStationCodeDataHandler : IDataHandler<BaseStationCodeDataDto>
    {
    }

    public interface IImportTeFuHaoDataHandler : IDataHandler<TeFuHaoDataDto>
    {
    }

    public interface IImportPhoneUserInfoDataHandler : IDataHandler<PhoneUserInfoDataDto>
    {
    }

    /// <summary>
    /// The two WeChat handlers take WXBillDto and WXRegisterInfoDto, which do not use the DataDto
    /// suffix that the other row types have.
    /// </summary>
    public interface IImportWXBillDataHandler : IDataHandler<WXBillDto>
    {
    }

    public interface IImportWXRegisterInfoDataHandler : IDataHandler<WXRegisterInfoDto>
    {
    }
}
