-- Schema of the relationshipdepict database (MariaDB 10.11 / MySQL), loaded into an existing database:
--   mysql -h127.0.0.1 -urd -prd relationshipdepict < RelationshipDepict.Data/schema.sql
-- Every table the code reads or writes: one per [Table] class in 008 (columns = the class's public
-- properties, the inherited string Id as primary key), plus the columns and tables that only the SQL
-- of 020 names, the three views and the five routines (PHONETYPE, PHONEICON, PHONESF, GETOWNERSHIPPLACE,
-- DeleteTask) that SQL calls. Table names in that SQL come in mixed case (T_RS_SURVEYARCHIVE,
-- t_rs_friendType), so the server runs with lower_case_table_names = 1. Loading it again changes nothing.
SET NAMES utf8mb4;

-- t_rs_bankcard: class t_rs_bankcard (t_rs_bankcard.cs)
CREATE TABLE IF NOT EXISTS `t_rs_bankcard` (
  `Id` varchar(64) NOT NULL,
  `Taskid` varchar(64) DEFAULT NULL,
  `Icon` text DEFAULT NULL,
  `Accountnumber` varchar(255) DEFAULT NULL,
  `Isfollow` tinyint unsigned DEFAULT NULL,
  `ISMASTER` tinyint unsigned DEFAULT NULL,
  `Ismanual` tinyint unsigned DEFAULT NULL,
  `Remark` text DEFAULT NULL,
  `Extend1` varchar(255) DEFAULT NULL,
  `Extend2` varchar(255) DEFAULT NULL,
  `Extend3` varchar(255) DEFAULT NULL,
  `Extend4` varchar(255) DEFAULT NULL,
  `Extend5` varchar(255) DEFAULT NULL,
  `Createtime` datetime DEFAULT NULL,
  `Creator` varchar(255) DEFAULT NULL,
  `Modifytime` datetime DEFAULT NULL,
  `Modifier` varchar(255) DEFAULT NULL,
  PRIMARY KEY (`Id`),
  KEY `ix_t_rs_bankcard_taskid` (`Taskid`)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

-- t_rs_bankcardattribution: class t_rs_bankcardattribution (t_rs_bankcardattribution.cs)
CREATE TABLE IF NOT EXISTS `t_rs_bankcardattribution` (
  `Id` varchar(64) NOT NULL,
  `BankName` varchar(255) DEFAULT NULL,
  `BankCardType` varchar(255) DEFAULT NULL,
  `Province` varchar(255) DEFAULT NULL,
  `Region` varchar(255) DEFAULT NULL,
  `Attribution` varchar(255) DEFAULT NULL,
  `CreateTime` datetime DEFAULT NULL,
  `ModifyTime` datetime DEFAULT NULL,
  PRIMARY KEY (`Id`)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

-- t_rs_bankcarddetails: class t_rs_bankcarddetails (t_rs_bankcarddetails.cs)
CREATE TABLE IF NOT EXISTS `t_rs_bankcarddetails` (
  `Id` varchar(64) NOT NULL,
  `Taskid` varchar(64) DEFAULT NULL,
  `Tradedate` datetime DEFAULT NULL,
  `Tradebankname` varchar(255) DEFAULT NULL,
  `Tradebankno` varchar(255) DEFAULT NULL,
  `Masteraccount` varchar(255) DEFAULT NULL,
  `Bankcardnumber` varchar(255) DEFAULT NULL,
  `Accountnumber` varchar(255) DEFAULT NULL,
  `Accountname` varchar(255) DEFAULT NULL,
  `Cardno` varchar(255) DEFAULT NULL,
  `Otherbankname` varchar(255) DEFAULT NULL,
  `Otherbankno` varchar(255) DEFAULT NULL,
  `Otheraccountnumber` varchar(255) DEFAULT NULL,
  `Otheraccountname` varchar(255) DEFAULT NULL,
  `Othercardno` varchar(255) DEFAULT NULL,
  `Inidentifying` varchar(255) DEFAULT NULL,
  `Cashidentifying` varchar(255) DEFAULT NULL,
  `Currency` varchar(255) DEFAULT NULL,
  `Trademoney` double DEFAULT NULL,
  `Moneyusa` double DEFAULT NULL,
  `Moneycny` double DEFAULT NULL,
  `Balance` double DEFAULT NULL,
  `Otherbalance` double DEFAULT NULL,
  `Agencycardno` varchar(255) DEFAULT NULL,
  `Tradeno` varchar(255) DEFAULT NULL,
  `Busname` varchar(255) DEFAULT NULL,
  `Reverseidentifying` varchar(255) DEFAULT NULL,
  `Crossidentifying` varchar(255) DEFAULT NULL,
  `Tradeaddress` varchar(255) DEFAULT NULL,
  `Tradedescribe` text DEFAULT NULL,
  `Tradeip` varchar(255) DEFAULT NULL,
  `Atmno` varchar(255) DEFAULT NULL,
  `Atmbank` varchar(255) DEFAULT NULL,
  `Trademac` varchar(255) DEFAULT NULL,
  `Tradeway` varchar(255) DEFAULT NULL,
  `Equalhash` bigint DEFAULT NULL,
  `Tradedirection` tinyint unsigned DEFAULT NULL,
  `Notimeequalhash` bigint DEFAULT NULL,
  `Importno` varchar(64) DEFAULT NULL,
  `Isrepeat` tinyint unsigned DEFAULT NULL,
  `Flag` varchar(255) DEFAULT NULL,
  `Remark` text DEFAULT NULL,
  `Extend1` varchar(255) DEFAULT NULL,
  `Extend2` varchar(255) DEFAULT NULL,
  `Extend3` varchar(255) DEFAULT NULL,
  `Extend4` varchar(255) DEFAULT NULL,
  `Extend5` varchar(255) DEFAULT NULL,
  `Createtime` datetime DEFAULT NULL,
  `Creator` varchar(255) DEFAULT NULL,
  `Modifytime` datetime DEFAULT NULL,
  `Modifier` varchar(255) DEFAULT NULL,
  PRIMARY KEY (`Id`),
  KEY `ix_t_rs_bankcarddetails_taskid` (`Taskid`)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

-- t_rs_bankcarddetails_temp: class t_rs_bankcarddetails_temp (t_rs_bankcarddetails_temp.cs)
CREATE TABLE IF NOT EXISTS `t_rs_bankcarddetails_temp` (
  `Id` varchar(64) NOT NULL,
  `Taskid` varchar(64) DEFAULT NULL,
  `Tradedate` datetime DEFAULT NULL,
  `Tradebankname` varchar(255) DEFAULT NULL,
  `Tradebankno` varchar(255) DEFAULT NULL,
  `Masteraccount` varchar(255) DEFAULT NULL,
  `Bankcardnumber` varchar(255) DEFAULT NULL,
  `Accountnumber` varchar(255) DEFAULT NULL,
  `Accountname` varchar(255) DEFAULT NULL,
  `Cardno` varchar(255) DEFAULT NULL,
  `Otherbankname` varchar(255) DEFAULT NULL,
  `Otherbankno` varchar(255) DEFAULT NULL,
  `Otheraccountnumber` varchar(255) DEFAULT NULL,
  `Otheraccountname` varchar(255) DEFAULT NULL,
  `Othercardno` varchar(255) DEFAULT NULL,
  `Inidentifying` varchar(255) DEFAULT NULL,
  `Cashidentifying` varchar(255) DEFAULT NULL,
  `Currency` varchar(255) DEFAULT NULL,
  `Trademoney` double DEFAULT NULL,
  `Moneyusa` double DEFAULT NULL,
  `Moneycny` double DEFAULT NULL,
  `Balance` double DEFAULT NULL,
  `Otherbalance` double DEFAULT NULL,
  `Agencycardno` varchar(255) DEFAULT NULL,
  `Tradeno` varchar(255) DEFAULT NULL,
  `Busname` varchar(255) DEFAULT NULL,
  `Reverseidentifying` varchar(255) DEFAULT NULL,
  `Crossidentifying` varchar(255) DEFAULT NULL,
  `Tradeaddress` varchar(255) DEFAULT NULL,
  `Tradedescribe` text DEFAULT NULL,
  `Tradeip` varchar(255) DEFAULT NULL,
  `Atmno` varchar(255) DEFAULT NULL,
  `Atmbank` varchar(255) DEFAULT NULL,
  `Trademac` varchar(255) DEFAULT NULL,
  `Tradeway` varchar(255) DEFAULT NULL,
  `Equalhash` bigint DEFAULT NULL,
  `Tradedirection` tinyint unsigned DEFAULT NULL,
  `Notimeequalhash` bigint DEFAULT NULL,
  `Importno` varchar(64) DEFAULT NULL,
  `Isrepeat` tinyint unsigned DEFAULT NULL,
  `Flag` varchar(255) DEFAULT NULL,
  `Remark` text DEFAULT NULL,
  `Extend1` varchar(255) DEFAULT NULL,
  `Extend2` varchar(255) DEFAULT NULL,
  `Extend3` varchar(255) DEFAULT NULL,
  `Extend4` varchar(255) DEFAULT NULL,
  `Extend5` varchar(255) DEFAULT NULL,
  `Createtime` datetime DEFAULT NULL,
  `Creator` varchar(255) DEFAULT NULL,
  `Modifytime` datetime DEFAULT NULL,
  `Modifier` varchar(255) DEFAULT NULL,
  PRIMARY KEY (`Id`),
  KEY `ix_t_rs_bankcarddetails_temp_taskid` (`Taskid`)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

-- t_rs_bankcarduserinfo: class t_rs_bankcarduserinfo (t_rs_bankcarduserinfo.cs)
CREATE TABLE IF NOT EXISTS `t_rs_bankcarduserinfo` (
  `Id` varchar(64) NOT NULL,
  `Accountname` varchar(255) DEFAULT NULL,
  `Account` varchar(255) DEFAULT NULL,
  `Bankcardnumber` varchar(255) DEFAULT NULL,
  `Bankname` varchar(255) DEFAULT NULL,
  `Openaccountdate` datetime DEFAULT NULL,
  `Openaccounttype` varchar(255) DEFAULT NULL,
  `Attribution` varchar(255) DEFAULT NULL,
  `Currency` varchar(255) DEFAULT NULL,
  `Balance` decimal(20,4) DEFAULT NULL,
  `Bankcardtype` varchar(255) DEFAULT NULL,
  `Cardtype` varchar(255) DEFAULT NULL,
  `Cardno` varchar(255) DEFAULT NULL,
  `Phonenumber` varchar(255) DEFAULT NULL,
  `Accountstatus` varchar(255) DEFAULT NULL,
  `Closeaccountdate` datetime DEFAULT NULL,
  `Agentname` varchar(255) DEFAULT NULL,
  `Agentphone` varchar(255) DEFAULT NULL,
  `Agentidentificationtype` varchar(255) DEFAULT NULL,
  `Agencycardno` varchar(255) DEFAULT NULL,
  `Source` int DEFAULT NULL,
  `Remark` text DEFAULT NULL,
  `Extend1` varchar(255) DEFAULT NULL,
  `Extend2` varchar(255) DEFAULT NULL,
  `Extend3` varchar(255) DEFAULT NULL,
  `Extend4` varchar(255) DEFAULT NULL,
  `Extend5` varchar(255) DEFAULT NULL,
  `Createtime` datetime DEFAULT NULL,
  `Creator` varchar(255) DEFAULT NULL,
  `Modifytime` datetime DEFAULT NULL,
  `Modifier` varchar(255) DEFAULT NULL,
  PRIMARY KEY (`Id`)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

-- t_rs_company: class t_rs_company (t_rs_company.cs)
CREATE TABLE IF NOT EXISTS `t_rs_company` (
  `Id` varchar(64) NOT NULL,
  `Taskid` varchar(64) DEFAULT NULL,
  `Icon` text DEFAULT NULL,
  `Pkey` varchar(255) DEFAULT NULL,
  `Type` varchar(255) DEFAULT NULL,
  `Isfollow` tinyint unsigned DEFAULT NULL,
  `Name` varchar(255) DEFAULT NULL,
  `Englishname` varchar(255) DEFAULT NULL,
  `State` tinyint unsigned DEFAULT NULL,
  `Contact` varchar(255) DEFAULT NULL,
  `Address` text DEFAULT NULL,
  `Position` varchar(255) DEFAULT NULL,
  `Remark` text DEFAULT NULL,
  `Extend1` varchar(255) DEFAULT NULL,
  `Extend2` varchar(255) DEFAULT NULL,
  `Extend3` varchar(255) DEFAULT NULL,
  `Extend4` varchar(255) DEFAULT NULL,
  `Extend5` varchar(255) DEFAULT NULL,
  `Createtime` datetime DEFAULT NULL,
  `Creator` varchar(255) DEFAULT NULL,
  `Modifytime` datetime DEFAULT NULL,
  `Modifier` varchar(255) DEFAULT NULL,
  PRIMARY KEY (`Id`),
  KEY `ix_t_rs_company_taskid` (`Taskid`)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

-- t_rs_company_organize: class t_rs_company_organize (t_rs_company_organize.cs)
CREATE TABLE IF NOT EXISTS `t_rs_company_organize` (
  `Id` varchar(64) NOT NULL,
  `Taskid` varchar(64) DEFAULT NULL,
  `Sort` decimal(20,4) DEFAULT NULL,
  `Companyid` varchar(64) DEFAULT NULL,
  `Personid` varchar(64) DEFAULT NULL,
  `Duty` varchar(255) DEFAULT NULL,
  `Createtime` datetime DEFAULT NULL,
  `Creator` varchar(255) DEFAULT NULL,
  `Modifytime` datetime DEFAULT NULL,
  `Modifier` varchar(255) DEFAULT NULL,
  PRIMARY KEY (`Id`),
  KEY `ix_t_rs_company_organize_taskid` (`Taskid`)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

-- t_rs_ctqh: class t_rs_ctqh (t_rs_ctqh.cs)
CREATE TABLE IF NOT EXISTS `t_rs_ctqh` (
  `Id` varchar(64) NOT NULL,
  `Qh` varchar(255) DEFAULT NULL,
  `Sm` varchar(255) DEFAULT NULL,
  `Aux` varchar(255) DEFAULT NULL,
  `Ctqhtype` tinyint unsigned DEFAULT NULL,
  `Remark` text DEFAULT NULL,
  `Extend1` varchar(255) DEFAULT NULL,
  `Extend2` varchar(255) DEFAULT NULL,
  `Extend3` varchar(255) DEFAULT NULL,
  `Extend4` varchar(255) DEFAULT NULL,
  `Extend5` varchar(255) DEFAULT NULL,
  `Createtime` datetime DEFAULT NULL,
  `Creator` varchar(255) DEFAULT NULL,
  `Modifytime` datetime DEFAULT NULL,
  `Modifier` varchar(255) DEFAULT NULL,
  PRIMARY KEY (`Id`)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

-- t_rs_downloadpersistence: class t_rs_downloadpersistence (t_rs_downloadpersistence.cs)
CREATE TABLE IF NOT EXISTS `t_rs_downloadpersistence` (
  `Id` varchar(64) NOT NULL,
  `UserId` varchar(64) DEFAULT NULL,
  `ObjectKey` varchar(255) DEFAULT NULL,
  `DownloadUrl` text DEFAULT NULL,
  `Deadline` datetime DEFAULT NULL,
  `CreateTime` datetime DEFAULT NULL,
  `ObjectType` tinyint DEFAULT NULL,
  PRIMARY KEY (`Id`)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

-- t_rs_file: class t_rs_file (t_rs_file.cs) + columns its SQL uses
CREATE TABLE IF NOT EXISTS `t_rs_file` (
  `Id` varchar(64) NOT NULL,
  `Filepath` text DEFAULT NULL,
  `Md5` varchar(64) DEFAULT NULL,
  `Filesize` int DEFAULT NULL,
  `Name` varchar(255) DEFAULT NULL,
  `Extension` varchar(255) DEFAULT NULL,
  `Uploadtime` datetime DEFAULT NULL,
  `CreateTime` datetime DEFAULT NULL,
  `CreateUserId` varchar(64) DEFAULT NULL,
  `CloudFileId` varchar(64) DEFAULT NULL,
  `UploadUserId` varchar(64) DEFAULT NULL,
  `IsDeleted` tinyint DEFAULT 0,
  PRIMARY KEY (`Id`)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

-- t_rs_followsort: class t_rs_followsort (t_rs_followsort.cs)
CREATE TABLE IF NOT EXISTS `t_rs_followsort` (
  `Id` varchar(64) NOT NULL,
  `Sort` int DEFAULT NULL,
  `Taskid` varchar(64) DEFAULT NULL,
  `Objectid` varchar(64) DEFAULT NULL,
  `Objecttype` int DEFAULT NULL,
  PRIMARY KEY (`Id`),
  KEY `ix_t_rs_followsort_taskid` (`Taskid`)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

-- t_rs_friend: class t_rs_friend (t_rs_friend.cs)
CREATE TABLE IF NOT EXISTS `t_rs_friend` (
  `Id` varchar(64) NOT NULL,
  `FromUserId` varchar(64) DEFAULT NULL,
  `UserId` varchar(64) DEFAULT NULL,
  `FriendTypeID` varchar(64) DEFAULT NULL,
  `Remark` text DEFAULT NULL,
  PRIMARY KEY (`Id`)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

-- t_rs_friendtype: class t_rs_friendtype (t_rs_friendtype.cs)
CREATE TABLE IF NOT EXISTS `t_rs_friendtype` (
  `Id` varchar(64) NOT NULL,
  `FromUserId` varchar(64) DEFAULT NULL,
  `Name` varchar(255) DEFAULT NULL,
  `Createtime` datetime DEFAULT NULL,
  `CanEditAndDelete` tinyint(1) DEFAULT NULL,
  PRIMARY KEY (`Id`)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

-- t_rs_group: class t_rs_group (t_rs_group.cs)
CREATE TABLE IF NOT EXISTS `t_rs_group` (
  `Id` varchar(64) NOT NULL,
  `Taskid` varchar(64) DEFAULT NULL,
  `Chartid` varchar(64) DEFAULT NULL,
  `Name` varchar(255) DEFAULT NULL,
  `Sortkey` varchar(255) DEFAULT NULL,
  PRIMARY KEY (`Id`),
  KEY `ix_t_rs_group_taskid` (`Taskid`)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

-- t_rs_importdatatemplate: class t_rs_importdatatemplate (MySqlModels.cs)
CREATE TABLE IF NOT EXISTS `t_rs_importdatatemplate` (
  `Id` varchar(64) NOT NULL,
  `Templatetype` tinyint unsigned DEFAULT NULL,
  `Name` varchar(255) DEFAULT NULL,
  `Isshare` tinyint unsigned DEFAULT NULL,
  `Creator` varchar(255) DEFAULT NULL,
  `Createtime` datetime DEFAULT NULL,
  `Remark` text DEFAULT NULL,
  `Content` longblob DEFAULT NULL,
  `Source` varchar(255) DEFAULT NULL,
  `Cloudversiontime` datetime DEFAULT NULL,
  `Cloudtemplateid` varchar(64) DEFAULT NULL,
  `Origin` varchar(255) DEFAULT NULL,
  `Area` varchar(255) DEFAULT NULL,
  PRIMARY KEY (`Id`)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

-- t_rs_importfilerecord: class t_rs_importfilerecord (t_rs_importfilerecord.cs)
CREATE TABLE IF NOT EXISTS `t_rs_importfilerecord` (
  `Id` varchar(64) NOT NULL,
  `Taskid` varchar(64) DEFAULT NULL,
  `Targetnumber` varchar(255) DEFAULT NULL,
  `Filename` varchar(255) DEFAULT NULL,
  `Sheetname` varchar(255) DEFAULT NULL,
  `Filepath` text DEFAULT NULL,
  `Filetype` int DEFAULT NULL,
  `Importno` varchar(64) DEFAULT NULL,
  `Importdate` datetime DEFAULT NULL,
  PRIMARY KEY (`Id`),
  KEY `ix_t_rs_importfilerecord_taskid` (`Taskid`)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

-- t_rs_jzm: class t_rs_jzm (MySqlModels.cs)
CREATE TABLE IF NOT EXISTS `t_rs_jzm` (
  `Id` varchar(64) NOT NULL,
  `Jzm` varchar(255) DEFAULT NULL,
  `Dm` varchar(255) DEFAULT NULL,
  `Xqmc` varchar(255) DEFAULT NULL,
  `Sj` datetime DEFAULT NULL,
  `Lx` varchar(255) DEFAULT NULL,
  `Lon` varchar(255) DEFAULT NULL,
  `Lat` varchar(255) DEFAULT NULL,
  `Power` varchar(255) DEFAULT NULL,
  `Higher` varchar(255) DEFAULT NULL,
  `Dir` varchar(255) DEFAULT NULL,
  `Sm` varchar(255) DEFAULT NULL,
  `Jzlx` varchar(255) DEFAULT NULL,
  `Dqqh` varchar(255) DEFAULT NULL,
  `Remark` text DEFAULT NULL,
  `Extend1` varchar(255) DEFAULT NULL,
  `Extend2` varchar(255) DEFAULT NULL,
  `Extend3` varchar(255) DEFAULT NULL,
  `Extend4` varchar(255) DEFAULT NULL,
  `Extend5` varchar(255) DEFAULT NULL,
  `Createtime` datetime DEFAULT NULL,
  `Creator` varchar(255) DEFAULT NULL,
  `Modifytime` datetime DEFAULT NULL,
  `Modifier` varchar(255) DEFAULT NULL,
  PRIMARY KEY (`Id`)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

-- t_rs_manualrelationship: class t_rs_manualrelationship (MySqlModels.cs) + columns its SQL uses
CREATE TABLE IF NOT EXISTS `t_rs_manualrelationship` (
  `Id` varchar(64) NOT NULL,
  `Taskid` varchar(64) DEFAULT NULL,
  `Type` varchar(255) DEFAULT NULL,
  `Objectone` varchar(255) DEFAULT NULL,
  `Objecttwo` varchar(255) DEFAULT NULL,
  `Value` text DEFAULT NULL,
  `Createtime` datetime DEFAULT NULL,
  `Creator` varchar(255) DEFAULT NULL,
  `Modifytime` datetime DEFAULT NULL,
  `Modifier` varchar(255) DEFAULT NULL,
  `Isenabled` tinyint DEFAULT 1,
  PRIMARY KEY (`Id`),
  KEY `ix_t_rs_manualrelationship_taskid` (`Taskid`)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

-- t_rs_object_relation: class t_rs_object_relation (t_rs_object_relation.cs)
CREATE TABLE IF NOT EXISTS `t_rs_object_relation` (
  `Id` varchar(64) NOT NULL,
  `Taskid` varchar(64) DEFAULT NULL,
  `Relationtype` int DEFAULT NULL,
  `Objectone` varchar(255) DEFAULT NULL,
  `Objecttwo` varchar(255) DEFAULT NULL,
  PRIMARY KEY (`Id`),
  KEY `ix_t_rs_object_relation_taskid` (`Taskid`)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

-- t_rs_object_xml: class t_rs_object_xml (t_rs_object_xml.cs)
CREATE TABLE IF NOT EXISTS `t_rs_object_xml` (
  `Id` varchar(64) NOT NULL,
  `Taskid` varchar(64) DEFAULT NULL,
  `Objectid` varchar(64) DEFAULT NULL,
  `Xml` longtext DEFAULT NULL,
  PRIMARY KEY (`Id`),
  KEY `ix_t_rs_object_xml_taskid` (`Taskid`)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

-- t_rs_organizationchart: class t_rs_organizationchart (MySqlModels.cs)
CREATE TABLE IF NOT EXISTS `t_rs_organizationchart` (
  `Id` varchar(64) NOT NULL,
  `Taskid` varchar(64) DEFAULT NULL,
  `Diagramdata` longtext DEFAULT NULL,
  `Sort` varchar(255) DEFAULT NULL,
  `Creatorid` varchar(64) DEFAULT NULL,
  `Createtime` datetime DEFAULT NULL,
  `Modifyerid` varchar(64) DEFAULT NULL,
  `Modifytime` datetime DEFAULT NULL,
  PRIMARY KEY (`Id`),
  KEY `ix_t_rs_organizationchart_taskid` (`Taskid`)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

-- t_rs_person: class t_rs_person (MySqlModels.cs) + columns its SQL uses
CREATE TABLE IF NOT EXISTS `t_rs_person` (
  `Id` varchar(64) NOT NULL,
  `Taskid` varchar(64) DEFAULT NULL,
  `Icon` text DEFAULT NULL,
  `Pkey` varchar(255) DEFAULT NULL,
  `Isinvolved` tinyint unsigned DEFAULT NULL,
  `Isfollow` decimal(20,4) DEFAULT NULL,
  `Followsort` tinyint unsigned DEFAULT NULL,
  `Followtime` datetime DEFAULT NULL,
  `Persontype` varchar(255) DEFAULT NULL,
  `Gender` decimal(20,4) DEFAULT NULL,
  `Name` varchar(255) DEFAULT NULL,
  `Nationality` varchar(255) DEFAULT NULL,
  `Photo` text DEFAULT NULL,
  `Nickname` varchar(255) DEFAULT NULL,
  `Idcard` varchar(255) DEFAULT NULL,
  `Passport` varchar(255) DEFAULT NULL,
  `Occupation` varchar(255) DEFAULT NULL,
  `Carno` varchar(255) DEFAULT NULL,
  `Position` varchar(255) DEFAULT NULL,
  `Address` text DEFAULT NULL,
  `Photopath` text DEFAULT NULL,
  `State` decimal(20,4) DEFAULT NULL,
  `Source` decimal(20,4) DEFAULT NULL,
  `Remark` text DEFAULT NULL,
  `Extend1` varchar(255) DEFAULT NULL,
  `Extend2` varchar(255) DEFAULT NULL,
  `Extend3` varchar(255) DEFAULT NULL,
  `Extend4` varchar(255) DEFAULT NULL,
  `Extend5` varchar(255) DEFAULT NULL,
  `Createtime` datetime DEFAULT NULL,
  `Creator` varchar(255) DEFAULT NULL,
  `Modifytime` datetime DEFAULT NULL,
  `Modifier` varchar(255) DEFAULT NULL,
  `Isenabled` tinyint DEFAULT 1,
  PRIMARY KEY (`Id`),
  KEY `ix_t_rs_person_taskid` (`Taskid`)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

-- t_rs_person_element: class t_rs_person_element (MySqlModels.cs)
CREATE TABLE IF NOT EXISTS `t_rs_person_element` (
  `Id` varchar(64) NOT NULL,
  `Taskid` varchar(64) DEFAULT NULL,
  `Personid` varchar(64) DEFAULT NULL,
  `Elementtype` varchar(255) DEFAULT NULL,
  `Isarchives` int DEFAULT NULL,
  `Elementtypeid` varchar(64) DEFAULT NULL,
  `Elementid` varchar(64) DEFAULT NULL,
  `Elementvalue` varchar(255) DEFAULT NULL,
  `Createtime` datetime DEFAULT NULL,
  `Creator` varchar(255) DEFAULT NULL,
  `Modifytime` datetime DEFAULT NULL,
  `Modifier` varchar(255) DEFAULT NULL,
  PRIMARY KEY (`Id`),
  KEY `ix_t_rs_person_element_taskid` (`Taskid`)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

-- t_rs_person_elementtype: class t_rs_person_elementtype (MySqlModels.cs)
CREATE TABLE IF NOT EXISTS `t_rs_person_elementtype` (
  `Id` varchar(64) NOT NULL,
  `Paretn_id` varchar(64) DEFAULT NULL,
  `Depth` tinyint unsigned DEFAULT NULL,
  `Name` varchar(255) DEFAULT NULL,
  `Meaning` varchar(255) DEFAULT NULL,
  `Isarchives` tinyint unsigned DEFAULT NULL,
  `Icon_file_name` varchar(255) DEFAULT NULL,
  `Remark` text DEFAULT NULL,
  `Createtime` datetime DEFAULT NULL,
  `Creator` varchar(255) DEFAULT NULL,
  `Modifytime` datetime DEFAULT NULL,
  `Modifier` varchar(255) DEFAULT NULL,
  PRIMARY KEY (`Id`)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

-- t_rs_phone: class t_rs_phone (MySqlModels.cs) + columns its SQL uses
CREATE TABLE IF NOT EXISTS `t_rs_phone` (
  `Id` varchar(64) NOT NULL,
  `Taskid` varchar(64) DEFAULT NULL,
  `Icon` text DEFAULT NULL,
  `Hm` varchar(255) DEFAULT NULL,
  `Isfollow` tinyint unsigned DEFAULT NULL,
  `Hmtype` decimal(20,4) DEFAULT NULL,
  `Ismanual` decimal(20,4) DEFAULT NULL,
  `Remark` text DEFAULT NULL,
  `Extend1` varchar(255) DEFAULT NULL,
  `Extend2` varchar(255) DEFAULT NULL,
  `Extend3` varchar(255) DEFAULT NULL,
  `Extend4` varchar(255) DEFAULT NULL,
  `Extend5` varchar(255) DEFAULT NULL,
  `Createtime` datetime DEFAULT NULL,
  `Creator` varchar(255) DEFAULT NULL,
  `Modifytime` datetime DEFAULT NULL,
  `Modifier` varchar(255) DEFAULT NULL,
  `Isenabled` tinyint DEFAULT 1,
  `SF` varchar(255) DEFAULT NULL,
  `CS` varchar(255) DEFAULT NULL,
  PRIMARY KEY (`Id`),
  KEY `ix_t_rs_phone_taskid` (`Taskid`)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

-- t_rs_phonedetails: class t_rs_phonedetails (t_rs_phonedetails.cs)
CREATE TABLE IF NOT EXISTS `t_rs_phonedetails` (
  `Id` varchar(64) NOT NULL,
  `Taskid` varchar(64) DEFAULT NULL,
  `Listname` varchar(255) DEFAULT NULL,
  `Phoneno` varchar(255) DEFAULT NULL,
  `Phonenolocation` varchar(255) DEFAULT NULL,
  `Otherphoneno` varchar(255) DEFAULT NULL,
  `Otherphonenolocation` varchar(255) DEFAULT NULL,
  `Calldirection` varchar(255) DEFAULT NULL,
  `Calldate` datetime DEFAULT NULL,
  `Talktime` int DEFAULT NULL,
  `Calllocation` varchar(255) DEFAULT NULL,
  `Position` varchar(255) DEFAULT NULL,
  `Lac` varchar(255) DEFAULT NULL,
  `Cid` varchar(64) DEFAULT NULL,
  `Operators` varchar(255) DEFAULT NULL,
  `Imei` varchar(255) DEFAULT NULL,
  `Imsi` varchar(255) DEFAULT NULL,
  `Informationtype` varchar(255) DEFAULT NULL,
  `Lng` varchar(255) DEFAULT NULL,
  `Lat` varchar(255) DEFAULT NULL,
  `Flag` varchar(255) DEFAULT NULL,
  `Remark` text DEFAULT NULL,
  `Equalhash` bigint DEFAULT NULL,
  `Notimeequalhash` bigint DEFAULT NULL,
  `Importno` varchar(64) DEFAULT NULL,
  `Isrepeat` tinyint unsigned DEFAULT NULL,
  `Extend1` varchar(255) DEFAULT NULL,
  `Extend2` varchar(255) DEFAULT NULL,
  `Extend3` varchar(255) DEFAULT NULL,
  `Extend4` varchar(255) DEFAULT NULL,
  `Extend5` varchar(255) DEFAULT NULL,
  `Createtime` datetime DEFAULT NULL,
  `Creator` varchar(255) DEFAULT NULL,
  `Modifytime` datetime DEFAULT NULL,
  `Modifier` varchar(255) DEFAULT NULL,
  PRIMARY KEY (`Id`),
  KEY `ix_t_rs_phonedetails_taskid` (`Taskid`)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

-- t_rs_phonedetails_temp: class t_rs_phonedetails_temp (MySqlModels.cs)
CREATE TABLE IF NOT EXISTS `t_rs_phonedetails_temp` (
  `Id` varchar(64) NOT NULL,
  `Taskid` varchar(64) DEFAULT NULL,
  `Listname` varchar(255) DEFAULT NULL,
  `Phoneno` varchar(255) DEFAULT NULL,
  `Phonenolocation` varchar(255) DEFAULT NULL,
  `Otherphoneno` varchar(255) DEFAULT NULL,
  `Otherphonenolocation` varchar(255) DEFAULT NULL,
  `Calldirection` varchar(255) DEFAULT NULL,
  `Calldate` datetime DEFAULT NULL,
  `Talktime` int DEFAULT NULL,
  `Calllocation` varchar(255) DEFAULT NULL,
  `Position` varchar(255) DEFAULT NULL,
  `Lac` varchar(255) DEFAULT NULL,
  `Cid` varchar(64) DEFAULT NULL,
  `Operators` varchar(255) DEFAULT NULL,
  `Imei` varchar(255) DEFAULT NULL,
  `Imsi` varchar(255) DEFAULT NULL,
  `Informationtype` varchar(255) DEFAULT NULL,
  `Lng` varchar(255) DEFAULT NULL,
  `Lat` varchar(255) DEFAULT NULL,
  `Flag` varchar(255) DEFAULT NULL,
  `Remark` text DEFAULT NULL,
  `Equalhash` bigint DEFAULT NULL,
  `Notimeequalhash` bigint DEFAULT NULL,
  `Importno` varchar(64) DEFAULT NULL,
  `Isrepeat` tinyint unsigned DEFAULT NULL,
  `Extend1` varchar(255) DEFAULT NULL,
  `Extend2` varchar(255) DEFAULT NULL,
  `Extend3` varchar(255) DEFAULT NULL,
  `Extend4` varchar(255) DEFAULT NULL,
  `Extend5` varchar(255) DEFAULT NULL,
  `Createtime` datetime DEFAULT NULL,
  `Creator` varchar(255) DEFAULT NULL,
  `Modifytime` datetime DEFAULT NULL,
  `Modifier` varchar(255) DEFAULT NULL,
  PRIMARY KEY (`Id`),
  KEY `ix_t_rs_phonedetails_temp_taskid` (`Taskid`)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

-- t_rs_phoneuserinfo: class t_rs_phoneuserinfo (MySqlModels.cs) + columns its SQL uses
CREATE TABLE IF NOT EXISTS `t_rs_phoneuserinfo` (
  `Id` varchar(64) NOT NULL,
  `Phonetype` int DEFAULT NULL,
  `Phone` varchar(255) DEFAULT NULL,
  `Name` varchar(255) DEFAULT NULL,
  `Attribution` varchar(255) DEFAULT NULL,
  `Province` varchar(255) DEFAULT NULL,
  `City` varchar(255) DEFAULT NULL,
  `Cardtype` varchar(255) DEFAULT NULL,
  `Cardno` varchar(255) DEFAULT NULL,
  `Lxdh` varchar(255) DEFAULT NULL,
  `Lxr` varchar(255) DEFAULT NULL,
  `Lxrdz` varchar(255) DEFAULT NULL,
  `Zjrq` datetime DEFAULT NULL,
  `Lx` varchar(255) DEFAULT NULL,
  `Imei` varchar(255) DEFAULT NULL,
  `Imsi` varchar(255) DEFAULT NULL,
  `Sj` datetime DEFAULT NULL,
  `Source` int DEFAULT NULL,
  `Remark` text DEFAULT NULL,
  `Extend1` varchar(255) DEFAULT NULL,
  `Extend2` varchar(255) DEFAULT NULL,
  `Extend3` varchar(255) DEFAULT NULL,
  `Extend4` varchar(255) DEFAULT NULL,
  `Extend5` varchar(255) DEFAULT NULL,
  `Createtime` datetime DEFAULT NULL,
  `Creator` varchar(255) DEFAULT NULL,
  `Modifytime` datetime DEFAULT NULL,
  `Modifier` varchar(255) DEFAULT NULL,
  `TaskId` varchar(64) DEFAULT NULL,
  `ImportNo` varchar(64) DEFAULT NULL,
  PRIMARY KEY (`Id`),
  KEY `ix_t_rs_phoneuserinfo_taskid` (`TaskId`)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

-- t_rs_relationshipchart: class t_rs_relationshipchart (MySqlModels.cs)
CREATE TABLE IF NOT EXISTS `t_rs_relationshipchart` (
  `Id` varchar(64) NOT NULL,
  `Taskid` varchar(64) DEFAULT NULL,
  `Name` varchar(255) DEFAULT NULL,
  `Diagramdata` longtext DEFAULT NULL,
  `Sort` int DEFAULT NULL,
  `Creatorid` varchar(64) DEFAULT NULL,
  `Createtime` datetime DEFAULT NULL,
  `Modifyerid` varchar(64) DEFAULT NULL,
  `Modifytime` datetime DEFAULT NULL,
  PRIMARY KEY (`Id`),
  KEY `ix_t_rs_relationshipchart_taskid` (`Taskid`)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

-- t_rs_remindtime: class t_rs_remindtime (t_rs_remindtime.cs)
CREATE TABLE IF NOT EXISTS `t_rs_remindtime` (
  `Id` varchar(64) NOT NULL,
  `CloudRemindId` varchar(64) DEFAULT NULL,
  `LocalRemindId` varchar(64) DEFAULT NULL,
  `IsSynced` tinyint(1) DEFAULT NULL,
  `MasterDiagramId` varchar(64) DEFAULT NULL,
  `DiagramId` varchar(64) DEFAULT NULL,
  `ObjectId` varchar(64) DEFAULT NULL,
  `ObjectType` tinyint DEFAULT NULL,
  `ActionStatus` tinyint DEFAULT NULL,
  `RemindTime` datetime DEFAULT NULL,
  `DelayTime` bigint DEFAULT NULL,
  `CloudModifyTime` datetime DEFAULT NULL,
  `AlreadyReminded` tinyint(1) DEFAULT NULL,
  `Creator` varchar(255) DEFAULT NULL,
  `CreateTime` datetime DEFAULT NULL,
  `Modifier` varchar(255) DEFAULT NULL,
  `ModifyTime` datetime DEFAULT NULL,
  `IsDeleted` tinyint(1) DEFAULT NULL,
  `UserId` varchar(64) DEFAULT NULL,
  PRIMARY KEY (`Id`)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

-- t_rs_repeatbill_timediff: class t_rs_repeatbill_timediff (t_rs_repeatbill_timediff.cs)
CREATE TABLE IF NOT EXISTS `t_rs_repeatbill_timediff` (
  `Id` varchar(64) NOT NULL,
  `Taskid` varchar(64) DEFAULT NULL,
  `SourceId` varchar(64) DEFAULT NULL,
  `TargetId` varchar(64) DEFAULT NULL,
  `UpdateDate` datetime DEFAULT NULL,
  `TimeSecondOffset` double DEFAULT NULL,
  PRIMARY KEY (`Id`),
  KEY `ix_t_rs_repeatbill_timediff_taskid` (`Taskid`)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

-- t_rs_schedule_chart: class t_rs_schedule_chart (t_rs_schedule_chart.cs)
CREATE TABLE IF NOT EXISTS `t_rs_schedule_chart` (
  `Id` varchar(64) NOT NULL,
  `ScheduleId` varchar(64) DEFAULT NULL,
  `MasterDiagramId` varchar(64) DEFAULT NULL,
  `DiagramId` varchar(64) DEFAULT NULL,
  `NodeId` varchar(64) DEFAULT NULL,
  PRIMARY KEY (`Id`)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

-- t_rs_schedule_log: class t_rs_schedule_log (t_rs_schedule_log.cs)
CREATE TABLE IF NOT EXISTS `t_rs_schedule_log` (
  `Id` varchar(64) NOT NULL,
  `ScheduleId` varchar(64) DEFAULT NULL,
  `LogType` int DEFAULT NULL,
  `Content` longtext DEFAULT NULL,
  `Creator` varchar(255) DEFAULT NULL,
  `CreateTime` datetime DEFAULT NULL,
  PRIMARY KEY (`Id`)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

-- t_rs_schedule_operationqueue: class t_rs_schedule_operationqueue (t_rs_schedule_operationqueue.cs)
CREATE TABLE IF NOT EXISTS `t_rs_schedule_operationqueue` (
  `Id` varchar(64) NOT NULL,
  `UserId` varchar(64) DEFAULT NULL,
  `ScheduleJson` longtext DEFAULT NULL,
  `ModifyTime` datetime DEFAULT NULL,
  PRIMARY KEY (`Id`)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

-- t_rs_schedule_synergy: class t_rs_schedule_synergy (t_rs_schedule_synergy.cs)
CREATE TABLE IF NOT EXISTS `t_rs_schedule_synergy` (
  `Id` varchar(64) NOT NULL,
  `ScheduleId` varchar(64) DEFAULT NULL,
  `UserId` varchar(64) DEFAULT NULL,
  `UserRoleType` int DEFAULT NULL,
  `Creator` varchar(255) DEFAULT NULL,
  `CreateTime` datetime DEFAULT NULL,
  PRIMARY KEY (`Id`)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

-- t_rs_schedules: class t_rs_schedules (t_rs_schedules.cs)
CREATE TABLE IF NOT EXISTS `t_rs_schedules` (
  `Id` varchar(64) NOT NULL,
  `CloudScheduleId` varchar(64) DEFAULT NULL,
  `Name` varchar(255) DEFAULT NULL,
  `State` int DEFAULT NULL,
  `LastState` int DEFAULT NULL,
  `Percentage` int DEFAULT NULL,
  `Description` text DEFAULT NULL,
  `Position` varchar(255) DEFAULT NULL,
  `OneDate` datetime DEFAULT NULL,
  `StartDate` datetime DEFAULT NULL,
  `StartTime` varchar(255) DEFAULT NULL,
  `EndDate` datetime DEFAULT NULL,
  `EndTime` varchar(255) DEFAULT NULL,
  `Creator` varchar(255) DEFAULT NULL,
  `CreateTime` datetime DEFAULT NULL,
  `Modifier` varchar(255) DEFAULT NULL,
  `ModifyTime` datetime DEFAULT NULL,
  `IsDeleted` tinyint unsigned DEFAULT NULL,
  `IsSynced` tinyint unsigned DEFAULT NULL,
  `IsDelay` tinyint unsigned DEFAULT NULL,
  `IconsData` longtext DEFAULT NULL,
  `TargetQuote` longtext DEFAULT NULL,
  `IsOfflineOperation` tinyint unsigned DEFAULT NULL,
  `LocalModifyTime` datetime DEFAULT NULL,
  `IsRevertFromDeleted` tinyint unsigned DEFAULT NULL,
  `StateChangeTime` datetime DEFAULT NULL,
  PRIMARY KEY (`Id`)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

-- t_rs_search_company: class t_rs_search_company (MySqlModels.cs)
CREATE TABLE IF NOT EXISTS `t_rs_search_company` (
  `Id` varchar(64) NOT NULL,
  `CompanyID` bigint DEFAULT NULL,
  `CompanyName` varchar(255) DEFAULT NULL,
  `CompanyContent` longtext DEFAULT NULL,
  `UpdateTime` datetime DEFAULT NULL,
  PRIMARY KEY (`Id`)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

-- t_rs_search_history: class t_rs_search_history (MySqlModels.cs)
CREATE TABLE IF NOT EXISTS `t_rs_search_history` (
  `Id` varchar(64) NOT NULL,
  `Searchid` bigint DEFAULT NULL,
  `Searchkey` varchar(255) DEFAULT NULL,
  `Addtime` datetime DEFAULT NULL,
  `Searchtype` smallint DEFAULT NULL,
  `Isenabled` tinyint unsigned DEFAULT NULL,
  `Deltime` datetime DEFAULT NULL,
  PRIMARY KEY (`Id`)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

-- t_rs_search_organize: class t_rs_search_organize (MySqlModels.cs)
CREATE TABLE IF NOT EXISTS `t_rs_search_organize` (
  `Id` varchar(64) NOT NULL,
  `Organizeid` bigint DEFAULT NULL,
  `Personid` varchar(64) DEFAULT NULL,
  `Subjectid` varchar(64) DEFAULT NULL,
  `Personidcard` varchar(255) DEFAULT NULL,
  `Updtime` datetime DEFAULT NULL,
  PRIMARY KEY (`Id`)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

-- t_rs_search_phone: class t_rs_search_phone (MySqlModels.cs)
CREATE TABLE IF NOT EXISTS `t_rs_search_phone` (
  `Id` varchar(64) NOT NULL,
  `Phoneno` varchar(255) DEFAULT NULL,
  `Phonecontent` longtext DEFAULT NULL,
  `Updatetime` datetime DEFAULT NULL,
  PRIMARY KEY (`Id`)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

-- t_rs_search_subject: class t_rs_search_subject (MySqlModels.cs)
CREATE TABLE IF NOT EXISTS `t_rs_search_subject` (
  `Id` varchar(64) NOT NULL,
  `Subjectid` varchar(64) DEFAULT NULL,
  `Idcard` varchar(255) DEFAULT NULL,
  `Personid` varchar(64) DEFAULT NULL,
  `Content` longtext DEFAULT NULL,
  `Updtime` datetime DEFAULT NULL,
  PRIMARY KEY (`Id`)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

-- t_rs_sjzt: class t_rs_sjzt (MySqlModels.cs)
CREATE TABLE IF NOT EXISTS `t_rs_sjzt` (
  `Id` varchar(64) NOT NULL,
  `Zt` varchar(255) DEFAULT NULL,
  `Sf` varchar(255) DEFAULT NULL,
  `Cs` varchar(255) DEFAULT NULL,
  `Sm` varchar(255) DEFAULT NULL,
  `Qh` varchar(255) DEFAULT NULL,
  `Yzbm` varchar(255) DEFAULT NULL,
  `Sj` datetime DEFAULT NULL,
  `Remark` text DEFAULT NULL,
  `Extend1` varchar(255) DEFAULT NULL,
  `Extend2` varchar(255) DEFAULT NULL,
  `Extend3` varchar(255) DEFAULT NULL,
  `Extend4` varchar(255) DEFAULT NULL,
  `Extend5` varchar(255) DEFAULT NULL,
  `Createtime` datetime DEFAULT NULL,
  `Creator` varchar(255) DEFAULT NULL,
  `Modifytime` datetime DEFAULT NULL,
  `Modifier` varchar(255) DEFAULT NULL,
  PRIMARY KEY (`Id`)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

-- t_rs_surveyarchive: class t_rs_surveyarchive (MySqlModels.cs)
CREATE TABLE IF NOT EXISTS `t_rs_surveyarchive` (
  `Id` varchar(64) NOT NULL,
  `Name` varchar(255) DEFAULT NULL,
  `Code` varchar(255) DEFAULT NULL,
  `Password` varchar(255) DEFAULT NULL,
  `Istop` int DEFAULT NULL,
  `Thumbnail` longblob DEFAULT NULL,
  `Opentime` datetime DEFAULT NULL,
  `Createtime` datetime DEFAULT NULL,
  `Creator` varchar(255) DEFAULT NULL,
  `Modifytime` datetime DEFAULT NULL,
  `Modifier` varchar(255) DEFAULT NULL,
  PRIMARY KEY (`Id`)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

-- t_rs_synergy: class t_rs_synergy (t_rs_synergy.cs)
CREATE TABLE IF NOT EXISTS `t_rs_synergy` (
  `Id` varchar(64) NOT NULL,
  `DiagramId` varchar(64) DEFAULT NULL,
  `UserId` varchar(64) DEFAULT NULL,
  `FromUserId` varchar(64) DEFAULT NULL,
  `CreatorId` varchar(64) DEFAULT NULL,
  `CreateTime` datetime DEFAULT NULL,
  PRIMARY KEY (`Id`)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

-- t_rs_synergy_role: class t_rs_synergy_role (t_rs_synergy_role.cs)
CREATE TABLE IF NOT EXISTS `t_rs_synergy_role` (
  `Id` varchar(64) NOT NULL,
  `MasterDiagramId` varchar(64) DEFAULT NULL,
  `SynergyUserId` varchar(64) DEFAULT NULL,
  `Role` int DEFAULT NULL,
  `Creatorid` varchar(64) DEFAULT NULL,
  `CreateTime` datetime DEFAULT NULL,
  PRIMARY KEY (`Id`)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

-- t_rs_system_attach: class t_rs_system_attach (MySqlModels.cs) + columns its SQL uses
CREATE TABLE IF NOT EXISTS `t_rs_system_attach` (
  `Id` varchar(64) NOT NULL,
  `Owner_type` varchar(255) DEFAULT NULL,
  `Owner` varchar(255) DEFAULT NULL,
  `OWNER2` varchar(255) DEFAULT NULL,
  `OWNER3` varchar(255) DEFAULT NULL,
  `File_id` varchar(64) DEFAULT NULL,
  `File_name` varchar(255) DEFAULT NULL,
  `Extension` varchar(255) DEFAULT NULL,
  `File_size` bigint DEFAULT NULL,
  `Creator_id` varchar(64) DEFAULT NULL,
  `Create_time` datetime DEFAULT NULL,
  `Modifier_id` varchar(64) DEFAULT NULL,
  `Modify_time` datetime DEFAULT NULL,
  `IsDeleted` tinyint DEFAULT 0,
  PRIMARY KEY (`Id`)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

-- t_rs_tag_aply: class t_rs_tag_aply (MySqlModels.cs)
CREATE TABLE IF NOT EXISTS `t_rs_tag_aply` (
  `Id` varchar(64) NOT NULL,
  `Titleid` varchar(64) DEFAULT NULL,
  `Objecttype` int DEFAULT NULL,
  `Taskid` varchar(64) DEFAULT NULL,
  `Tagvalue` varchar(255) DEFAULT NULL,
  `Creater` varchar(255) DEFAULT NULL,
  PRIMARY KEY (`Id`),
  KEY `ix_t_rs_tag_aply_taskid` (`Taskid`)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

-- t_rs_tag_tile: class t_rs_tag_tile (MySqlModels.cs)
CREATE TABLE IF NOT EXISTS `t_rs_tag_tile` (
  `Id` varchar(64) NOT NULL,
  `Title` varchar(255) DEFAULT NULL,
  `Titletype` int DEFAULT NULL,
  `Creater` varchar(255) DEFAULT NULL,
  `Sequence` int DEFAULT NULL,
  `Color` varchar(255) DEFAULT NULL,
  `Sortkey` varchar(255) DEFAULT NULL,
  `Updatetime` datetime DEFAULT NULL,
  `Bustype` int DEFAULT NULL,
  PRIMARY KEY (`Id`)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

-- t_rs_template_direction_download: class t_rs_template_direction_download (MySqlModels.cs)
CREATE TABLE IF NOT EXISTS `t_rs_template_direction_download` (
  `Id` varchar(64) NOT NULL,
  `Templatetype` tinyint unsigned DEFAULT NULL,
  `Url` text DEFAULT NULL,
  `Url_time` datetime DEFAULT NULL,
  `Url_timeout` datetime DEFAULT NULL,
  `Cloud_version_time` datetime DEFAULT NULL,
  `Client_sample_id` varchar(64) DEFAULT NULL,
  `Download_statue` tinyint unsigned DEFAULT NULL,
  `Templatename` varchar(255) DEFAULT NULL,
  `Remark` text DEFAULT NULL,
  `Content` longblob DEFAULT NULL,
  `Uploadid` varchar(64) DEFAULT NULL,
  `Creator` varchar(255) DEFAULT NULL,
  `Createtime` datetime DEFAULT NULL,
  `Origin` varchar(255) DEFAULT NULL,
  `Area` varchar(255) DEFAULT NULL,
  PRIMARY KEY (`Id`)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

-- t_rs_template_download: class t_rs_template_download (MySqlModels.cs)
CREATE TABLE IF NOT EXISTS `t_rs_template_download` (
  `Id` varchar(64) NOT NULL,
  `Templatetype` tinyint unsigned DEFAULT NULL,
  `Url` text DEFAULT NULL,
  `Url_time` datetime DEFAULT NULL,
  `Url_timeout` datetime DEFAULT NULL,
  `Cloud_version_time` datetime DEFAULT NULL,
  `Download_statue` tinyint unsigned DEFAULT NULL,
  `Templatename` varchar(255) DEFAULT NULL,
  `Remark` text DEFAULT NULL,
  `Content` longblob DEFAULT NULL,
  `Creator` varchar(255) DEFAULT NULL,
  `Createtime` datetime DEFAULT NULL,
  `Origin` varchar(255) DEFAULT NULL,
  `Area` varchar(255) DEFAULT NULL,
  PRIMARY KEY (`Id`)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

-- t_rs_template_upload: class t_rs_template_upload (MySqlModels.cs)
CREATE TABLE IF NOT EXISTS `t_rs_template_upload` (
  `Id` varchar(64) NOT NULL,
  `Filename` varchar(255) DEFAULT NULL,
  `Filesize` int DEFAULT NULL,
  `Md5` varchar(64) DEFAULT NULL,
  `Sheet` int DEFAULT NULL,
  `Uploadtime` datetime DEFAULT NULL,
  `Ishandle` tinyint unsigned DEFAULT NULL,
  `Uploader` varchar(255) DEFAULT NULL,
  PRIMARY KEY (`Id`)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

-- t_rs_tfh: class t_rs_tfh (MySqlModels.cs)
CREATE TABLE IF NOT EXISTS `t_rs_tfh` (
  `Id` varchar(64) NOT NULL,
  `Tfh` varchar(255) DEFAULT NULL,
  `Sm` varchar(255) DEFAULT NULL,
  `Remark` text DEFAULT NULL,
  `Extend1` varchar(255) DEFAULT NULL,
  `Extend2` varchar(255) DEFAULT NULL,
  `Extend3` varchar(255) DEFAULT NULL,
  `Extend4` varchar(255) DEFAULT NULL,
  `Extend5` varchar(255) DEFAULT NULL,
  `Createtime` datetime DEFAULT NULL,
  `Creator` varchar(255) DEFAULT NULL,
  `Modifytime` datetime DEFAULT NULL,
  `Modifier` varchar(255) DEFAULT NULL,
  PRIMARY KEY (`Id`)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

-- t_rs_thinking_draft: class t_rs_thinking_draft (t_rs_thinking_draft.cs)
CREATE TABLE IF NOT EXISTS `t_rs_thinking_draft` (
  `Id` varchar(64) NOT NULL,
  `SourceDiagramId` varchar(64) DEFAULT NULL,
  `DraftDiagramId` varchar(64) DEFAULT NULL,
  `ReleaseDiagramId` varchar(64) DEFAULT NULL,
  `MasterDiagramId` varchar(64) DEFAULT NULL,
  `UserId` varchar(64) DEFAULT NULL,
  PRIMARY KEY (`Id`)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

-- t_rs_thinkingchart: class t_rs_thinkingchart (t_rs_thinkingchart.cs)
CREATE TABLE IF NOT EXISTS `t_rs_thinkingchart` (
  `Id` varchar(64) NOT NULL,
  `Name` varchar(255) DEFAULT NULL,
  `Diagramdata` longtext DEFAULT NULL,
  `Sort` int DEFAULT NULL,
  `Creatorid` varchar(64) DEFAULT NULL,
  `Createtime` datetime DEFAULT NULL,
  `Modifyerid` varchar(64) DEFAULT NULL,
  `Modifytime` datetime DEFAULT NULL,
  `IsTop` tinyint(1) DEFAULT NULL,
  `State` int DEFAULT NULL,
  `HasSynergy` tinyint(1) DEFAULT NULL,
  `Thumbnail` longblob DEFAULT NULL,
  `Password` varchar(255) DEFAULT NULL,
  `OpenTime` datetime DEFAULT NULL,
  `Subject` text DEFAULT NULL,
  `IsRename` tinyint(1) DEFAULT NULL,
  `MD5` varchar(64) DEFAULT NULL,
  `BindUser` varchar(255) DEFAULT NULL,
  `UserId` varchar(64) DEFAULT NULL,
  `DiagramId` varchar(64) DEFAULT NULL,
  PRIMARY KEY (`Id`)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

-- t_rs_thinkingchartauthcache: class t_rs_thinkingchartauthcache (t_rs_thinkingmapstyledefault.cs)
CREATE TABLE IF NOT EXISTS `t_rs_thinkingchartauthcache` (
  `Id` varchar(64) NOT NULL,
  `userId` varchar(64) DEFAULT NULL,
  `masterId` varchar(64) DEFAULT NULL,
  `AuthorityType` tinyint unsigned DEFAULT NULL,
  `cloudId` varchar(64) DEFAULT NULL,
  `AuthKey` varchar(255) DEFAULT NULL,
  `AuthName` varchar(255) DEFAULT NULL,
  `PropertyName` varchar(255) DEFAULT NULL,
  `PropertyValue` text DEFAULT NULL,
  `Condition` text DEFAULT NULL,
  PRIMARY KEY (`Id`)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

-- t_rs_thinkingmaprelease: class t_rs_thinkingmaprelease (t_rs_thinkingmaprelease.cs)
CREATE TABLE IF NOT EXISTS `t_rs_thinkingmaprelease` (
  `Id` varchar(64) NOT NULL,
  `DiagramId` varchar(64) DEFAULT NULL,
  `UserId` varchar(64) DEFAULT NULL,
  `MasterDiagramId` varchar(64) DEFAULT NULL,
  `MasterName` varchar(255) DEFAULT NULL,
  `ReleasePhone` varchar(255) DEFAULT NULL,
  `ReleaseUserId` varchar(64) DEFAULT NULL,
  `CreateTime` datetime DEFAULT NULL,
  `IsMaster` tinyint(1) DEFAULT NULL,
  `Remark` text DEFAULT NULL,
  `Versions` varchar(255) DEFAULT NULL,
  `VersionName` varchar(255) DEFAULT NULL,
  `Unread` int DEFAULT NULL,
  `ParentDiagramId` varchar(64) DEFAULT NULL,
  `ParentReleaseId` varchar(64) DEFAULT NULL,
  PRIMARY KEY (`Id`)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

-- t_rs_thinkingmapstyle: class t_rs_thinkingmapstyle (t_rs_thinkingmapstyle.cs)
CREATE TABLE IF NOT EXISTS `t_rs_thinkingmapstyle` (
  `Id` varchar(64) NOT NULL,
  `Name` varchar(255) DEFAULT NULL,
  `StyleType` tinyint unsigned DEFAULT NULL,
  `StyleContent` longtext DEFAULT NULL,
  `IsSystemPreinstall` tinyint(1) DEFAULT NULL,
  `ApplyTime` datetime DEFAULT NULL,
  `ModifyTime` datetime DEFAULT NULL,
  `CreateTime` datetime DEFAULT NULL,
  `Sort` int DEFAULT NULL,
  `Ico` longblob DEFAULT NULL,
  `IsHide` tinyint(1) DEFAULT NULL,
  PRIMARY KEY (`Id`)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

-- t_rs_thinkingmapstyledefault: class t_rs_thinkingmapstyledefault (t_rs_thinkingmapstyledefault.cs)
CREATE TABLE IF NOT EXISTS `t_rs_thinkingmapstyledefault` (
  `Id` varchar(64) NOT NULL,
  `DiagramId` varchar(64) DEFAULT NULL,
  `StyleId` varchar(64) DEFAULT NULL,
  `StyleType` tinyint unsigned DEFAULT NULL,
  PRIMARY KEY (`Id`)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

-- t_rs_user: class t_rs_user (t_rs_user.cs)
CREATE TABLE IF NOT EXISTS `t_rs_user` (
  `Id` varchar(64) NOT NULL,
  `Phone` varchar(255) DEFAULT NULL,
  `Name` varchar(255) DEFAULT NULL,
  `Ico` longblob DEFAULT NULL,
  `Remark` text DEFAULT NULL,
  `ModifyTime` datetime DEFAULT NULL,
  `PicETag` varchar(255) DEFAULT NULL,
  `Signature` text DEFAULT NULL,
  `Sex` int DEFAULT NULL,
  `BirthDate` datetime DEFAULT NULL,
  `IDCard` varchar(255) DEFAULT NULL,
  `Email` varchar(255) DEFAULT NULL,
  `Area` varchar(255) DEFAULT NULL,
  `Company` varchar(255) DEFAULT NULL,
  `Major` varchar(255) DEFAULT NULL,
  `Grade` varchar(255) DEFAULT NULL,
  `Promotion` varchar(255) DEFAULT NULL,
  `IdentityId` varchar(64) DEFAULT NULL,
  PRIMARY KEY (`Id`)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

-- t_rs_usersynctime: class t_rs_usersynctime (t_rs_usersynctime.cs)
CREATE TABLE IF NOT EXISTS `t_rs_usersynctime` (
  `Id` varchar(64) NOT NULL,
  `userId` varchar(64) DEFAULT NULL,
  `FriendSnycTime` datetime DEFAULT NULL,
  `MasterSnycTime` datetime DEFAULT NULL,
  `MasterAuthSnycTime` datetime DEFAULT NULL,
  `ScheduleSnycTime` datetime DEFAULT NULL,
  PRIMARY KEY (`Id`)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

-- t_sys_dictionary: class t_sys_dictionary (MySqlModels.cs)
CREATE TABLE IF NOT EXISTS `t_sys_dictionary` (
  `Id` varchar(64) NOT NULL,
  `Sort` tinyint unsigned DEFAULT NULL,
  `Name` varchar(255) DEFAULT NULL,
  `Type_id` varchar(64) DEFAULT NULL,
  `Remark` text DEFAULT NULL,
  `Creator_id` varchar(64) DEFAULT NULL,
  `Create_time` datetime DEFAULT NULL,
  `Modifier_id` varchar(64) DEFAULT NULL,
  `Modify_time` datetime DEFAULT NULL,
  `Isenabled` tinyint unsigned DEFAULT NULL,
  `Isuse` tinyint unsigned DEFAULT NULL,
  `Cascade_type` int DEFAULT NULL,
  `Cascade_id` varchar(64) DEFAULT NULL,
  PRIMARY KEY (`Id`)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

-- t_sys_dictionary_type: class t_sys_dictionary_type (MySqlModels.cs)
CREATE TABLE IF NOT EXISTS `t_sys_dictionary_type` (
  `Id` varchar(64) NOT NULL,
  `Parent_id` varchar(64) DEFAULT NULL,
  `Name` varchar(255) DEFAULT NULL,
  `Deep` tinyint unsigned DEFAULT NULL,
  `Canshow` tinyint unsigned DEFAULT NULL,
  `Can_children_type` tinyint unsigned DEFAULT NULL,
  `Can_children` tinyint unsigned DEFAULT NULL,
  `Isuse` tinyint unsigned DEFAULT NULL,
  `Creator_id` varchar(64) DEFAULT NULL,
  `Create_time` datetime DEFAULT NULL,
  `Modifier_id` varchar(64) DEFAULT NULL,
  `Modify_time` datetime DEFAULT NULL,
  `Isenabled` tinyint unsigned DEFAULT NULL,
  PRIMARY KEY (`Id`)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

-- t_sys_setting: class t_sys_setting (MySqlModels.cs)
CREATE TABLE IF NOT EXISTS `t_sys_setting` (
  `Id` varchar(64) NOT NULL,
  `Key` varchar(255) DEFAULT NULL,
  `Value` text DEFAULT NULL,
  `Isenabled` tinyint unsigned DEFAULT NULL,
  `Descript` text DEFAULT NULL,
  `Createtime` datetime DEFAULT NULL,
  `Creator` varchar(255) DEFAULT NULL,
  `Modifier` varchar(255) DEFAULT NULL,
  `Modifytime` datetime DEFAULT NULL,
  `Isfixed` tinyint unsigned DEFAULT NULL,
  PRIMARY KEY (`Id`)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

-- t_sys_usersetting: class t_sys_usersetting (MySqlModels.cs)
CREATE TABLE IF NOT EXISTS `t_sys_usersetting` (
  `Id` varchar(64) NOT NULL,
  `Userid` varchar(64) DEFAULT NULL,
  `Key` varchar(255) DEFAULT NULL,
  `Value` text DEFAULT NULL,
  `Createtime` datetime DEFAULT NULL,
  `Creator` varchar(255) DEFAULT NULL,
  `Modifytime` datetime DEFAULT NULL,
  `Modifier` varchar(255) DEFAULT NULL,
  `Isenabled` tinyint unsigned DEFAULT NULL,
  PRIMARY KEY (`Id`)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

-- Named only in SQL (020 CacheBankCardAttributionStartable): card bin -> bank name and card type.
CREATE TABLE IF NOT EXISTS `t_rs_bankbins` (
  `Id` varchar(64) NOT NULL,
  `CardBin` varchar(32) DEFAULT NULL,
  `BankName` varchar(255) DEFAULT NULL,
  `BankCardType` varchar(255) DEFAULT NULL,
  PRIMARY KEY (`Id`),
  KEY `ix_t_rs_bankbins_cardbin` (`CardBin`)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

-- Named only in SQL (020 PersonManager, TargetManager): tags of an object in a case.
CREATE TABLE IF NOT EXISTS `t_rs_objecttag` (
  `Id` varchar(64) NOT NULL,
  `TaskId` varchar(64) DEFAULT NULL,
  `ObjectId` varchar(64) DEFAULT NULL,
  `Content` varchar(255) DEFAULT NULL,
  `IsEnabled` tinyint DEFAULT 1,
  PRIMARY KEY (`Id`),
  KEY `ix_t_rs_objecttag_taskid` (`TaskId`)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

-- Views the SQL of 020 reads (BankDataManager, PhoneDataManager, PersonManager, TargetManager):
-- the person a bank card / phone number belongs to in a case, and the known users of a phone number.
CREATE OR REPLACE VIEW `v_t_rs_bankcardpersonid` AS
  SELECT e.`Taskid` AS `taskid`, e.`Elementvalue` AS `elementvalue`, e.`Personid` AS `personid`, p.`Name` AS `name`
  FROM `t_rs_person_element` e JOIN `t_rs_person` p ON p.`Id` = e.`Personid`
  WHERE e.`Elementtype` = 'ACCOUNT';

CREATE OR REPLACE VIEW `v_t_rs_phonepersonid` AS
  SELECT e.`Taskid` AS `taskid`, e.`Elementvalue` AS `elementvalue`, e.`Personid` AS `personid`, p.`Name` AS `name`
  FROM `t_rs_person_element` e JOIN `t_rs_person` p ON p.`Id` = e.`Personid`
  WHERE e.`Elementtype` = 'PHONE';

CREATE OR REPLACE VIEW `v_t_rs_phoneuserinfo` AS
  SELECT u.`Phone` AS `phone`, GROUP_CONCAT(DISTINCT u.`Name`) AS `name`
  FROM `t_rs_phoneuserinfo` u
  GROUP BY u.`Phone`;

-- Routines the SQL of 020 calls. A number is read the way the system screens keep it: +86 / 0086 / 86
-- before a mobile number and a 0 before a mobile number dialled long-distance are dropped; an 11-digit
-- number starting with 1 is a mobile number (prefix = first 7 digits, t_rs_sjzt.Zt), a number starting
-- with 0 is a landline (area code = first 3 or 4 digits, t_rs_sjzt.Qh / t_rs_ctqh.Qh), a number in
-- t_rs_tfh is a special number.
DELIMITER $$

-- PersonExtractionStartable: t_rs_phone.HMTYPE; 1 mobile, 2 landline, 3 special number (the icons the
-- diagram and the portraits draw for HMType "1", "2", "3").
CREATE OR REPLACE FUNCTION `PHONETYPE`(p_hm VARCHAR(255)) RETURNS INT
  READS SQL DATA
BEGIN
  DECLARE n VARCHAR(255) DEFAULT TRIM(IFNULL(p_hm, ''));
  IF EXISTS (SELECT 1 FROM `t_rs_tfh` WHERE `Tfh` = n) THEN RETURN 3; END IF;
  IF n LIKE '+86%' THEN SET n = SUBSTRING(n, 4);
  ELSEIF n LIKE '0086%' THEN SET n = SUBSTRING(n, 5);
  ELSEIF n REGEXP '^861[0-9]{10}$' THEN SET n = SUBSTRING(n, 3);
  END IF;
  IF n REGEXP '^01[0-9]{10}$' THEN SET n = SUBSTRING(n, 2); END IF;
  IF n REGEXP '^1[0-9]{10}$' THEN RETURN 1; END IF;
  RETURN 2;
END$$

-- PersonExtractionStartable: t_rs_phone.ICON, the icon of the number's type (Phone, Tel, SpecialNumber).
CREATE OR REPLACE FUNCTION `PHONEICON`(p_hm VARCHAR(255)) RETURNS VARCHAR(64)
  READS SQL DATA
BEGIN
  RETURN ELT(`PHONETYPE`(p_hm), 'Phone', 'Tel', 'SpecialNumber');
END$$

-- CachePhoneUserInfo: the province of a number, for t_rs_phoneuserinfo.PROVINCE; '' when unknown.
CREATE OR REPLACE FUNCTION `PHONESF`(p_phone VARCHAR(255)) RETURNS VARCHAR(255)
  READS SQL DATA
BEGIN
  DECLARE n VARCHAR(255) DEFAULT TRIM(IFNULL(p_phone, ''));
  DECLARE r VARCHAR(255) DEFAULT NULL;
  IF n LIKE '+86%' THEN SET n = SUBSTRING(n, 4);
  ELSEIF n LIKE '0086%' THEN SET n = SUBSTRING(n, 5);
  ELSEIF n REGEXP '^861[0-9]{10}$' THEN SET n = SUBSTRING(n, 3);
  END IF;
  IF n REGEXP '^01[0-9]{10}$' THEN SET n = SUBSTRING(n, 2); END IF;
  IF n REGEXP '^1[0-9]{10}$' THEN
    SELECT `Sf` INTO r FROM `t_rs_sjzt` WHERE `Zt` = LEFT(n, 7) LIMIT 1;
  ELSEIF n LIKE '0%' THEN
    SELECT `Sf` INTO r FROM `t_rs_sjzt` WHERE `Qh` IN (LEFT(n, 3), LEFT(n, 4)) AND IFNULL(`Sf`, '') <> ''
      ORDER BY CHAR_LENGTH(`Qh`) DESC LIMIT 1;
  END IF;
  RETURN IFNULL(r, '');
END$$

-- CachePhoneUserInfo, PhoneDataManager: where a number belongs (t_rs_phoneuserinfo.ATTRIBUTION, the
-- OwnershipPlace of a phone): the prefix's Sm as the prefix update of CachePhoneUserInfo writes it, for a
-- landline the area code's Sm; '' when unknown.
CREATE OR REPLACE FUNCTION `GETOWNERSHIPPLACE`(p_phone VARCHAR(255)) RETURNS VARCHAR(255)
  READS SQL DATA
BEGIN
  DECLARE n VARCHAR(255) DEFAULT TRIM(IFNULL(p_phone, ''));
  DECLARE r VARCHAR(255) DEFAULT NULL;
  IF n LIKE '+86%' THEN SET n = SUBSTRING(n, 4);
  ELSEIF n LIKE '0086%' THEN SET n = SUBSTRING(n, 5);
  ELSEIF n REGEXP '^861[0-9]{10}$' THEN SET n = SUBSTRING(n, 3);
  END IF;
  IF n REGEXP '^01[0-9]{10}$' THEN SET n = SUBSTRING(n, 2); END IF;
  IF n REGEXP '^1[0-9]{10}$' THEN
    SELECT `Sm` INTO r FROM `t_rs_sjzt` WHERE `Zt` = LEFT(n, 7) LIMIT 1;
  ELSEIF n LIKE '0%' THEN
    SELECT `Sm` INTO r FROM `t_rs_ctqh` WHERE `Qh` IN (LEFT(n, 3), LEFT(n, 4)) AND IFNULL(`Sm`, '') <> ''
      ORDER BY CHAR_LENGTH(`Qh`) DESC LIMIT 1;
    IF r IS NULL THEN
      SELECT CONCAT_WS('-', `Sf`, `Cs`) INTO r FROM `t_rs_sjzt` WHERE `Qh` IN (LEFT(n, 3), LEFT(n, 4))
        ORDER BY CHAR_LENGTH(`Qh`) DESC LIMIT 1;
    END IF;
  END IF;
  RETURN IFNULL(r, '');
END$$

-- SurveyArchiveManager.DeleteSurveyArchive: after the archive row is gone, the rest of the case's data.
CREATE OR REPLACE PROCEDURE `DeleteTask`(IN p_taskid VARCHAR(64))
  MODIFIES SQL DATA
BEGIN
  DELETE FROM `t_rs_bankcard` WHERE `Taskid` = p_taskid;
  DELETE FROM `t_rs_bankcarddetails` WHERE `Taskid` = p_taskid;
  DELETE FROM `t_rs_bankcarddetails_temp` WHERE `Taskid` = p_taskid;
  DELETE FROM `t_rs_company` WHERE `Taskid` = p_taskid;
  DELETE FROM `t_rs_company_organize` WHERE `Taskid` = p_taskid;
  DELETE FROM `t_rs_followsort` WHERE `Taskid` = p_taskid;
  DELETE FROM `t_rs_group` WHERE `Taskid` = p_taskid;
  DELETE FROM `t_rs_importfilerecord` WHERE `Taskid` = p_taskid;
  DELETE FROM `t_rs_manualrelationship` WHERE `Taskid` = p_taskid;
  DELETE FROM `t_rs_object_relation` WHERE `Taskid` = p_taskid;
  DELETE FROM `t_rs_object_xml` WHERE `Taskid` = p_taskid;
  DELETE FROM `t_rs_objecttag` WHERE `TaskId` = p_taskid;
  DELETE FROM `t_rs_organizationchart` WHERE `Taskid` = p_taskid;
  DELETE FROM `t_rs_person` WHERE `Taskid` = p_taskid;
  DELETE FROM `t_rs_person_element` WHERE `Taskid` = p_taskid;
  DELETE FROM `t_rs_phone` WHERE `Taskid` = p_taskid;
  DELETE FROM `t_rs_phonedetails` WHERE `Taskid` = p_taskid;
  DELETE FROM `t_rs_phonedetails_temp` WHERE `Taskid` = p_taskid;
  DELETE FROM `t_rs_relationshipchart` WHERE `Taskid` = p_taskid;
  DELETE FROM `t_rs_repeatbill_timediff` WHERE `Taskid` = p_taskid;
  DELETE FROM `t_rs_tag_aply` WHERE `Taskid` = p_taskid;
  DELETE FROM `t_rs_wxaccount` WHERE `TaskId` = p_taskid;
  DELETE FROM `t_rs_wxbilldetails` WHERE `TaskId` = p_taskid;
  DELETE FROM `t_rs_wxregisterinfo` WHERE `TaskId` = p_taskid;
END$$

DELIMITER ;

DELIMITER $$
-- ImportMobileDataHandler.Commit: moves one import's call records from t_rs_phonedetails_temp into
-- t_rs_phonedetails, leaving out those whose EqualHash the case (or the batch) already holds;
-- gives back how many were left out and how many went in.
CREATE OR REPLACE PROCEDURE `CommitPhoneBill`(IN inImportNo VARCHAR(64), OUT outRepaceCount INT, OUT outInsertCount INT)
  MODIFIES SQL DATA
BEGIN
  DECLARE total INT DEFAULT 0;
  SELECT COUNT(1) INTO total FROM `t_rs_phonedetails_temp` WHERE `Importno` = inImportNo;
  INSERT INTO `t_rs_phonedetails` (`Id`,`Taskid`,`Listname`,`Phoneno`,`Phonenolocation`,`Otherphoneno`,`Otherphonenolocation`,`Calldirection`,`Calldate`,`Talktime`,`Calllocation`,`Position`,`Lac`,`Cid`,`Operators`,`Imei`,`Imsi`,`Informationtype`,`Lng`,`Lat`,`Flag`,`Remark`,`Equalhash`,`Notimeequalhash`,`Importno`,`Isrepeat`,`Extend1`,`Extend2`,`Extend3`,`Extend4`,`Extend5`,`Createtime`,`Creator`,`Modifytime`,`Modifier`)
  SELECT tt.`Id`,tt.`Taskid`,tt.`Listname`,tt.`Phoneno`,tt.`Phonenolocation`,tt.`Otherphoneno`,tt.`Otherphonenolocation`,tt.`Calldirection`,tt.`Calldate`,tt.`Talktime`,tt.`Calllocation`,tt.`Position`,tt.`Lac`,tt.`Cid`,tt.`Operators`,tt.`Imei`,tt.`Imsi`,tt.`Informationtype`,tt.`Lng`,tt.`Lat`,tt.`Flag`,tt.`Remark`,tt.`Equalhash`,tt.`Notimeequalhash`,tt.`Importno`,tt.`Isrepeat`,tt.`Extend1`,tt.`Extend2`,tt.`Extend3`,tt.`Extend4`,tt.`Extend5`,tt.`Createtime`,tt.`Creator`,tt.`Modifytime`,tt.`Modifier` FROM `t_rs_phonedetails_temp` tt
  LEFT JOIN `t_rs_phonedetails` t ON t.`Equalhash` = tt.`Equalhash` AND t.`Taskid` = tt.`Taskid`
  WHERE tt.`Importno` = inImportNo AND t.`Id` IS NULL
  GROUP BY tt.`Equalhash`;
  SET outInsertCount = ROW_COUNT();
  SET outRepaceCount = total - outInsertCount;
  DELETE FROM `t_rs_phonedetails_temp` WHERE `Importno` = inImportNo;
END$$
DELIMITER ;

-- Person element types the business layer writes by fixed id (ImportPersonDataHandler, PersonExtractionStartable)
-- and names by Meaning (ElementManager.GetTaskAllElements): base data the schema must ship.
INSERT IGNORE INTO `t_rs_person_elementtype` (`Id`, `Paretn_id`, `Depth`, `Name`, `Meaning`, `Isarchives`, `Icon_file_name`) VALUES
('795e40e0-30a7-11eb-bb11-309c236fc0be', NULL, 1, '手机号码', 'PHONE', 1, NULL),
('7e1a06c3-30a7-11eb-bb11-309c236fc0be', NULL, 1, '银行账户', 'ACCOUNT', 1, NULL),
('827e8a98-30a7-11eb-bb11-309c236fc0be', NULL, 1, '邮箱号', 'EMAIL', 0, NULL),
('85449cfb-30a7-11eb-bb11-309c236fc0be', NULL, 1, '护照号', 'PASSPORT', 0, NULL),
('b8f002c9-2641-43c4-aeb5-dfb1d3c93071', NULL, 1, '微信账号', 'WECHAT', 1, NULL);

-- Account kinds CacheTagsStartable applies by fixed id (016 Enum/TagTileId.cs, title type 1 as it
-- writes them) and the analyses read back by Title: base data of business type 0 (users' own titles are 1).
INSERT IGNORE INTO `t_rs_tag_tile` (`Id`, `Title`, `Titletype`, `Bustype`) VALUES
('200859ec-d3cd-11eb-89dd-6c4b901b54b2', '个人', 1, 0),
('2e7919e7-064c-421f-a27d-b68f61a00da0', '公司', 1, 0),
('8f3cadd8-d35e-4e36-8b54-6fe254c3daba', '第三方支付', 1, 0),
('fcea0ff9-d3cc-11eb-89dd-6c4b901b54b2', '其他', 1, 0),
('c1669aed-ea8c-11eb-902b-002324eecd67', '空', 1, 0);

-- t_rs_wxbilldetails: class t_rs_wxbilldetails (t_rs_wx.cs)
CREATE TABLE IF NOT EXISTS `t_rs_wxbilldetails` (
  `Id` varchar(64) NOT NULL,
  `AccountId` varchar(255) DEFAULT NULL,
  `TradeNo` varchar(255) DEFAULT NULL,
  `InIdentifying` varchar(255) DEFAULT NULL,
  `TradeWay` varchar(255) DEFAULT NULL,
  `TradeMoney` double DEFAULT NULL,
  `Balance` double DEFAULT NULL,
  `OrginalTradeDate` datetime DEFAULT NULL,
  `BankType` varchar(255) DEFAULT NULL,
  `TradeDescribe` text DEFAULT NULL,
  `PayName` varchar(255) DEFAULT NULL,
  `AccountNumber` varchar(255) DEFAULT NULL,
  `AccountName` varchar(255) DEFAULT NULL,
  `OtherAccountNumber` varchar(255) DEFAULT NULL,
  `OtherAccountName` varchar(255) DEFAULT NULL,
  `BillNo` varchar(255) DEFAULT NULL,
  `BankOutSideBillNo` varchar(255) DEFAULT NULL,
  `OtherBalance` double DEFAULT NULL,
  `SendMoney` double DEFAULT NULL,
  `ReMoney` double DEFAULT NULL,
  `ReDate` datetime DEFAULT NULL,
  `BankNo` varchar(255) DEFAULT NULL,
  `BankCard` varchar(255) DEFAULT NULL,
  `TradeDirection` tinyint(1) DEFAULT NULL,
  `TradeDate` datetime DEFAULT NULL,
  `EqualHash` int DEFAULT NULL,
  `MD5` varchar(255) DEFAULT NULL,
  `MoneyCNY` double DEFAULT NULL,
  `PayShopNo` varchar(255) DEFAULT NULL,
  `Currency` varchar(255) DEFAULT NULL,
  `PayBankOrgNo` varchar(255) DEFAULT NULL,
  `PayBankName` varchar(255) DEFAULT NULL,
  `PayBankCard` varchar(255) DEFAULT NULL,
  `ReceiveBankOrgNo` varchar(255) DEFAULT NULL,
  `ReceiveBankName` varchar(255) DEFAULT NULL,
  `ReceiveBankCard` varchar(255) DEFAULT NULL,
  `POSNo` varchar(255) DEFAULT NULL,
  `TradeEquipmentType` varchar(255) DEFAULT NULL,
  `TradeIP` varchar(255) DEFAULT NULL,
  `TradeMAC` varchar(255) DEFAULT NULL,
  `TradeLNG` varchar(255) DEFAULT NULL,
  `TradeLAT` varchar(255) DEFAULT NULL,
  `TradeEquipmentNo` varchar(255) DEFAULT NULL,
  `Remark` text DEFAULT NULL,
  `Extend1` varchar(255) DEFAULT NULL,
  `Extend2` varchar(255) DEFAULT NULL,
  `Extend3` varchar(255) DEFAULT NULL,
  `Extend4` varchar(255) DEFAULT NULL,
  `TaskId` varchar(64) DEFAULT NULL,
  `ImportNo` varchar(64) DEFAULT NULL,
  PRIMARY KEY (`Id`),
  KEY `ix_t_rs_wxbilldetails_taskid` (`TaskId`),
  KEY `ix_t_rs_wxbilldetails_accountnumber` (`AccountNumber`),
  KEY `ix_t_rs_wxbilldetails_otheraccountnumber` (`OtherAccountNumber`)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

-- t_rs_wxregisterinfo: class t_rs_wxregisterinfo (t_rs_wx.cs)
CREATE TABLE IF NOT EXISTS `t_rs_wxregisterinfo` (
  `Id` varchar(64) NOT NULL,
  `Account` varchar(255) DEFAULT NULL,
  `BankCard` varchar(255) DEFAULT NULL,
  `BindPhone` varchar(255) DEFAULT NULL,
  `BindState` varchar(255) DEFAULT NULL,
  `Openbank` varchar(255) DEFAULT NULL,
  `ReCard` varchar(255) DEFAULT NULL,
  `Redate` datetime DEFAULT NULL,
  `State` varchar(255) DEFAULT NULL,
  `UserName` varchar(255) DEFAULT NULL,
  `Remark` text DEFAULT NULL,
  `UpdateDate` datetime DEFAULT NULL,
  `EqualHash` int DEFAULT NULL,
  `TaskId` varchar(64) DEFAULT NULL,
  `ImportNo` varchar(64) DEFAULT NULL,
  PRIMARY KEY (`Id`),
  KEY `ix_t_rs_wxregisterinfo_taskid` (`TaskId`)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

-- t_rs_wxaccount: class t_rs_wxaccount (t_rs_wx.cs)
CREATE TABLE IF NOT EXISTS `t_rs_wxaccount` (
  `Id` varchar(64) NOT NULL,
  `TaskId` varchar(64) DEFAULT NULL,
  `AccountNumber` varchar(255) DEFAULT NULL,
  `AccountName` varchar(255) DEFAULT NULL,
  `PersonID` varchar(255) DEFAULT NULL,
  `ActualUser` varchar(255) DEFAULT NULL,
  `Remark` text DEFAULT NULL,
  `IsFollow` int DEFAULT NULL,
  `CreateTime` datetime DEFAULT NULL,
  PRIMARY KEY (`Id`),
  KEY `ix_t_rs_wxaccount_taskid` (`TaskId`)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;
