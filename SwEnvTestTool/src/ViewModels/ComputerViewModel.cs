/*
 * Holds one check as a bindable item: a test delegate, an optional repair delegate, the latest
 * result and its text, and a display state. Test sets the state to 检查中, runs the delegate (turning
 * any exception into an Error result), then maps the result onto a final state. Repair also sets
 * 检查中 and returns the delegate's outcome, leaving the state there until the caller runs Test
 * again. CanRepair is re-announced on every state change, so bound controls follow the repair
 * option.
 */
using System;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using Browser.Utils.SysCommon;
using SwEnvTestTool.Helpers;
using SwEnvTestTool.Models;

namespace SwEnvTestTool.ViewModels
{
    public enum TestType
    {
        文件检测,
        电脑基础环境检测,
        网络环境检测,
        软件环境检测
    }
    /// <summary>
    /// The states run pending, running, normal, warning, error.
    /// </summary>
    public enum TestState
    {
        待检查,
        检查中,
        检查正常,
        检查警告,
        检查错误
    }

    /// <summary>
    /// 一项检测：所属检测类型、检测状态、检测结果与结果说明，可修复时带修复操作
    /// </summary>
    public class ComputerViewModel : INotifyPropertyChanged
    {
        /// <summary>
        /// Test calls this delegate; its result sets TestResult and its text becomes Content.
        /// </summary>
        private readonly Func<(ETestResult result, string content)> test;
        /// <summary>
        /// When null, CanRepair stays false whatever the state.
        /// </summary>
        private readonly Func<bool> repair;
        private TestState testState = TestState.待检查;
        private ETestResult testResult = ETestResult.Normal;
        private string content = "";

        public ComputerViewModel(TestType testType, string name, Func<(ETestResult result, string content)> test,
            string repairName = null, Func<bool> repair = null)
        {
            TestType = testType;
            Name = name;
            RepairName = repairName;
            this.test = test;
            this.repair = repair;
        }

        public event PropertyChangedEventHandler PropertyChanged;

        public TestType TestType { get; }

        public string Name { get; }

        /// <summary>
        /// 修复按钮的文字
        /// </summary>
        public string RepairName { get; }

        public TestState TestState
        {
            get => testState;
            set
            {
                testState = value;
                OnPropertyChanged();
                // CanRepair is computed from testState, so it needs its own notification for
                // bindings to refresh.
                OnPropertyChanged(nameof(CanRepair));
            }
        }

        public ETestResult TestResult
        {
            get => testResult;
            private set
            {
                testResult = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// 检测结果说明，经 ContentConverter 分行显示
        /// </summary>
        public string Content
        {
            get => content;
            private set
            {
                content = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// 检查警告或错误、且有修复操作时可修复
        /// </summary>
        public bool CanRepair => repair != null && (testState == TestState.检查警告 || testState == TestState.检查错误);

        /// <summary>
        /// 检测，异常按检查错误
        /// </summary>
        public void Test()
        {
            // Going to 检查中 first makes CanRepair false while the test runs.
            TestState = TestState.检查中;
            try
            {
                var ret = test();
                TestResult = ret.result;
                Content = ret.content;
            }
            catch (Exception ex)
            {
                LogManager.WriteLogEx(LOGLEVEL.ERROR, Name + "检测异常：" + ex.Message);
                // A throwing test is reported as an error, so the item still reaches a final
                // state.
                TestResult = ETestResult.Error;
                Content = "检测异常：" + ex.Message;
            }
            // Normal maps to 检查正常 and Waring to 检查警告; anything else, including Error, maps to
            // 检查错误.
            TestState = TestResult == ETestResult.Normal ? TestState.检查正常
                : TestResult == ETestResult.Waring ? TestState.检查警告 : TestState.检查错误;
        }

        /// <summary>
        /// 修复，返回是否成功；修复后由调用方重新检测
        /// </summary>
        public bool Repair()
        {
            // Nothing here resets the state, so it stays 检查中 and CanRepair stays false until Test
            // runs again.
            TestState = TestState.检查中;
            try
            {
                return repair();
            }
            catch (Exception ex)
            {
                LogManager.WriteLogEx(LOGLEVEL.ERROR, Name + "修复异常：" + ex.Message);
                return false;
            }
        }

        private void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
