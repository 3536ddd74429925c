/*
 * Static helpers for the saved web password feature. IsPasswordRequired tries a Windows logon with
 * an empty password to decide whether the current account has a password. Delete and Unpdate
 * change rows of the AutoAccounts table through BrowserDbBusiness.BrowserDb by building SQL text.
 * Both log any exception and return -1 instead of throwing.
 */
using Browser.BrowserUI.AllExtensions;
using Browser.BrowserUI.Controls;
using Browser.BrowserUI.Controls.HintUI;
using Browser.BrowserUI.Helpers;
using Browser.CoreModels;
using Browser.Utils;
using Browser.Utils.SysCommon;
using System;
using System.Collections.Generic;
using System.Data.SQLite;
using System.Linq;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Controls;

namespace Browser.BrowserUI.Controls.SettingsUI.PwdSetting.ViewModel
{
    public class PasswordHelper
    {
        [DllImport("advapi32.dll", CharSet = CharSet.Unicode, SetLastError = true)]
        public static extern bool LogonUser(string lpszUsername, string lpszDomain, string lpszPassword, int dwLogonType, int dwLogonProvider, out IntPtr phToken);
        /// <summary>
        /// Calls LogonUser for the current user with an empty password and reads the Win32 error
        /// immediately after, because SetLastError is true and a later call could overwrite it.
        /// Either a successful logon or error 1327 is read as "no password set".
        /// </summary>
        public static bool IsPasswordRequired()
        {
            IntPtr token;
            var result = LogonUser(Environment.UserName, null, "", 2, 0, out token);
            int errorCode = Marshal.GetLastWin32Error();

            if (result || errorCode == 1327)
            {
                return false; // 账户未设置密码
            }
            else
            {
                return true;  // 账户设置了密码
            }
        }

        public static bool CheckPwd()
        {
            return true;
        }
        /// <summary>
        /// The ids are joined into the IN list as integers, so [3, 7] becomes "rowid in (3,7)". The
        /// return value is whatever Excute returns, or -1 if it throws.
        /// </summary>
        public static int Delete(List<int> ids)
        {
            try
            {
                var dbs = BrowserDbBusiness.BrowserDb;
                var sql = "delete from AutoAccounts  where rowid in (" + string.Join(",", ids) + ");";
                return dbs.Excute(sql);
            }
            catch (Exception ex)
            {
                LogManager.WriteLogEx(LOGLEVEL.ERROR, "删除网页密码记录失败：" + ex.Message + ex.StackTrace);
                return -1;
            }
        }

        public static int Unpdate(PasswordNode node)
        {
            try
            {
                // Single quotes are doubled so that a value such as O'Neil becomes O''Neil inside
                // the quoted SQL literal. A null field is interpolated as an empty string, so that
                // column is stored as ''. The row is chosen by node.RowId.
                var dbs = BrowserDbBusiness.BrowserDb;
                var userName = node.Username?.Replace("'", "''");
                var password = node.Password?.Replace("'", "''");
                var bz = node.Bz?.Replace("'", "''");
                var sql = $"update AutoAccounts  set Username = '{userName}',Password = '{password}' , Bz = '{bz}' where rowid ={node.RowId};";
                return dbs.Excute(sql);
            }
            catch (Exception ex)
            {
                LogManager.WriteLogEx(LOGLEVEL.ERROR, "保存密码失败：" + ex.Message + ex.StackTrace);
                return -1;
            }
        }
    }
}
