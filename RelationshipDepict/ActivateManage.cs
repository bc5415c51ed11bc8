/*
 * Keeps the product's activation record in a grant.key file under the user's app data folder and
 * pushes its state into SystemContext.Product. The static constructor seeds a registry marker
 * value. Init reads and decrypts the stored code, re-applies it through UpdateActivateInfo, then
 * compares the registry value with the default marker for the current machine. UpdateActivateInfo
 * checks, stamps, signals and re-encrypts the record, so both of its overloads and
 * UnbundleActivateInfo end by rewriting the file.
 */
using System;
using Miverio.IA.Client.Common;
using System.IO;
using System.Text;
using AltaRa.Admin.Security;
using AltaRa.Admin.Security.Model;
using Miverio.IA.Client.Cache;
using Miverio.IA.Client.Windows;
using Miverio.IA.Infrastructure.Core;
using Microsoft.Win32;
using Newtonsoft.Json;
using Telerik.Windows.Controls;
using Miverio.IA.Client.Controls;
using System.ServiceModel;
using Miverio.IA.Infrastructure.Core.Exceptions;

namespace RelationshipDepict
{
	public class ActivateManage
	{
		private static readonly string AppDataDir = Path.Combine(Miverio.IA.Client.Common.AppContext.UserAppDataPath, @"ThinkTool\");
		private static readonly string FilePath = Path.Combine(AppDataDir, "grant.key");

		private ActivateInfoDto ActivateInfo { get; set; }

		private static string Ver = "online";

		/// <summary>
		/// Runs once per process before first use. If the registry value is missing or empty, it
		/// builds the default marker (a hashed constant plus this machine's code), stores it and
		/// uses it as Ver. Otherwise it adopts the stored value.
		/// </summary>
		static ActivateManage()
		{
			string result =Miverio.IA.Infrastructure.Core.RegistryHelper.GetRegistryData(Registry.LocalMachine, "SOFTWARE\\Microsoft\\Windows\\CurrentVersion\\Uninstall\\ThinkTool", "MachineCode");
			if (string.IsNullOrEmpty(result))
			{
				Ver = Convert.ToBase64String(Encoding.UTF8.GetBytes(Md5Helper.Md5("(owner@example.com)online(owner@example.com)").ToUpper())).ToUpper()+SecurityHelper.GetMachineCode();
				Miverio.IA.Infrastructure.Core.RegistryHelper.SetRegistryData(Registry.LocalMachine, "SOFTWARE\\Microsoft\\Windows\\CurrentVersion\\Uninstall\\ThinkTool", "MachineCode", Ver);
				return;
			}
			Ver = result;

		}

		public ActivateManage()
		{

		}

		/// <summary>
		/// Returns true only when the registry marker differs from the default marker built for
		/// this machine; any exception is logged and yields false. An empty or unreadable key file
		/// skips the decrypt step, but the marker check still runs.
		/// </summary>
		public bool Init()
		{ 
			bool result = false;
			try
			{

				string str = ReadCode();
				if (!string.IsNullOrEmpty(str))
				{
					ActivateInfo = SecurityHelper.DecryptActivityCode(str);
					UpdateActivateInfo(ActivateInfo);
				}
				// If the stored marker was written with another machine code, this machine's code
				// is appended and saved back. The comparison below then sees a value that differs
				// from the fresh default and returns true.
				if (!Ver.Contains(SecurityHelper.GetMachineCode()))
				{
					Ver = Ver + SecurityHelper.GetMachineCode();
					Miverio.IA.Infrastructure.Core.RegistryHelper.SetRegistryData(Registry.LocalMachine, "SOFTWARE\\Microsoft\\Windows\\CurrentVersion\\Uninstall\\ThinkTool", "MachineCode", Ver);
				}

				// Rebuilds the same default value the static constructor writes; with a freshly
				// seeded registry, Ver equals str and Init returns false.
				str = Convert.ToBase64String(Encoding.UTF8.GetBytes(Md5Helper.Md5("(owner@example.com)online(owner@example.com)").ToUpper())).ToUpper() + SecurityHelper.GetMachineCode();

				if (Ver != str)
				{
					result = true;
				}
			}
			catch (Exception ex)
			{
				ExceptionHelper.CatchAndLog(ex);
			} 
			return result;
		}

		/// <summary>
		/// Null input, or a record whose MachineCode differs from SystemContext.MachineCode, is
		/// replaced by an empty ActivateInfoDto, so a code made for another machine clears the
		/// grant source and end date.
		/// </summary>
		public void UpdateActivateInfo(ActivateInfoDto activeInfo)
		{
			if (activeInfo == null)
			{
				activeInfo = new ActivateInfoDto();
			}
			if (activeInfo.MachineCode != SystemContext.MachineCode)
			{
				activeInfo = new ActivateInfoDto();
			}
			SystemContext.Product.GrantSource = activeInfo.GrantSource;
			this.ActivateInfo = activeInfo;
			SystemContext.Product.ValidityTime = activeInfo?.EndDate;
			// A CreateDate in the past is moved up to now and copied to LastTime; a future
			// CreateDate leaves LastTime unchanged.
			if (this.ActivateInfo != null && this.ActivateInfo.CreateDate < System.DateTime.Now)
			{
				this.ActivateInfo.CreateDate =System.DateTime.Now;
				SystemContext.Product.LastTime = activeInfo.CreateDate;
			}
			
			// Signals VmValidity only while an end date exists and LastTime is before it; a null
			// end date, including the empty record's, signals VmStop. For example, EndDate
			// tomorrow with LastTime now gives VmValidity.
			if (SystemContext.Product.ValidityTime != null && SystemContext.Product.LastTime < SystemContext.Product.ValidityTime)
			{
				SystemContext.AppDataChanged(UserStatueExecuteEnum.VmValidity);
			}
			else
			{
				SystemContext.AppDataChanged(UserStatueExecuteEnum.VmStop);
			}
			// Re-encrypts the possibly updated record and overwrites the key file, so the moved
			// CreateDate is persisted.
			var str = SecurityHelper.CreateActivityCode(this.ActivateInfo);
			Write(str);
		}

		public void UpdateActivateInfo(string activecode)
		{
			ActivateInfoDto info = SecurityHelper.DecryptActivityCode(activecode);
			UpdateActivateInfo(info);
		}

		/// <summary>
		/// The record carries only this machine's code, so it passes the machine check but has no
		/// end date and therefore ends in VmStop.
		/// </summary>
		public void UnbundleActivateInfo()
		{
			var activeInfo = new ActivateInfoDto()
			{
				MachineCode = SystemContext.MachineCode
			};
			UpdateActivateInfo(activeInfo);
		}

		/// <summary>
		/// A missing file or a read error is logged and gives an empty string, which Init treats as
		/// no stored code.
		/// </summary>
		private string ReadCode()
		{
			try
			{
				using (var sr = new StreamReader(FilePath, Encoding.UTF8))
				{
					return sr.ReadToEnd();
				}
			}
			catch (Exception ex)
			{
				ExceptionHelper.CatchAndLog(ex);
			}
			return string.Empty;
		}

		/// <summary>
		/// Creates the folder on first write and overwrites the whole file (append is false);
		/// failures are logged, not thrown.
		/// </summary>
		private void Write(string data)
		{
			try
			{
				if (!Directory.Exists(AppDataDir))
				{
					Directory.CreateDirectory(AppDataDir);
				}
				using (var sw = new StreamWriter(FilePath, false, Encoding.UTF8))
				{
					sw.WriteLine(data);
				}
			}
			catch (Exception ex)
			{
				ExceptionHelper.CatchAndLog(ex);
			}
		}

	}
}
