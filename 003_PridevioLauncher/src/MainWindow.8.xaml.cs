using System.Diagnostics;
using System.Text.Json;
using Pridevio.Launcher.Controls;
using Microsoft.UI;
using Microsoft.UI.Windowing;
using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Controls;
using Microsoft.UI.Xaml.Input;
using Microsoft.UI.Xaml.Media;
using Microsoft.UI.Xaml.Media.Animation;
using Microsoft.Win32;

namespace Pridevio.Launcher;

public sealed partial class MainWindow : Window
{
    [System.CodeDom.Compiler.GeneratedCode("Microsoft.UI.Xaml.Markup.Compiler", " 3.0.0.2608"), System.Diagnostics.DebuggerNonUserCode]
    public void Connect(int connectionId, object target)
    {
        switch (connectionId)
        {
            case 2:
                this.RootGrid = global::WinRT.CastExtensions.As<global::Microsoft.UI.Xaml.Controls.Grid>(target);
                break;
            case 3:
                this.LoadingView = global::WinRT.CastExtensions.As<global::Microsoft.UI.Xaml.Controls.Grid>(target);
                break;
            case 4:
                this.LoginView = global::WinRT.CastExtensions.As<global::Microsoft.UI.Xaml.Controls.Grid>(target);
                break;
            case 5:
                this.AuthenticatedView = global::WinRT.CastExtensions.As<global::Microsoft.UI.Xaml.Controls.Grid>(target);
                break;
            case 6:
                this.PlayOverlay = global::WinRT.CastExtensions.As<global::Microsoft.UI.Xaml.Controls.Grid>(target);
                break;
            case 7:
                this.AppTitleBar = global::WinRT.CastExtensions.As<global::Microsoft.UI.Xaml.Controls.Grid>(target);
                break;
            case 8:
                this.NotificationHost = global::WinRT.CastExtensions.As<global::Microsoft.UI.Xaml.Controls.StackPanel>(target);
                break;
            case 9:
                this.UpdateNoticeButton = global::WinRT.CastExtensions.As<global::Microsoft.UI.Xaml.Controls.Button>(target);
                ((global::Microsoft.UI.Xaml.Controls.Button)this.UpdateNoticeButton).Click += this.UpdateNotice_Click;
                break;
            case 10:
                global::WinRT.CastExtensions.As<global::Microsoft.UI.Xaml.Controls.Button>(target).Click += this.MinimizeButton_Click;
                break;
            case 11:
                global::WinRT.CastExtensions.As<global::Microsoft.UI.Xaml.Controls.Button>(target).Click += this.CloseButton_Click;
                break;
            case 12:
                global::WinRT.CastExtensions.As<global::Microsoft.UI.Xaml.Controls.Button>(target).Click += this.PlayOverlayCancelButton_Click;
                break;
            case 13:
                this.PlayOverlayStatusText = global::WinRT.CastExtensions.As<global::Microsoft.UI.Xaml.Controls.TextBlock>(target);
                break;
            case 14:
                this.PlayOverlayProgressFill = global::WinRT.CastExtensions.As<global::Microsoft.UI.Xaml.Controls.Border>(target);
                break;
            case 25:
                this.HomeScaleSurface = global::WinRT.CastExtensions.As<global::Microsoft.UI.Xaml.Controls.Grid>(target);
                break;
            case 26:
                this.HomeSurface = global::WinRT.CastExtensions.As<global::Microsoft.UI.Xaml.Controls.Grid>(target);
                break;
            case 27:
                this.SettingsOverlay = global::WinRT.CastExtensions.As<global::Microsoft.UI.Xaml.Controls.Grid>(target);
                break;
            case 28:
                this.InstallationOverlay = global::WinRT.CastExtensions.As<global::Microsoft.UI.Xaml.Controls.Grid>(target);
                break;
            case 29:
                this.NewInstallFlow = global::WinRT.CastExtensions.As<global::Microsoft.UI.Xaml.Controls.Grid>(target);
                break;
            case 30:
                this.InstallCompactModal = global::WinRT.CastExtensions.As<global::Microsoft.UI.Xaml.Controls.Border>(target);
                break;
            case 31:
                this.InstallSetupModal = global::WinRT.CastExtensions.As<global::Microsoft.UI.Xaml.Controls.Grid>(target);
                break;
            case 32:
                this.InstallProgressModal = global::WinRT.CastExtensions.As<global::Microsoft.UI.Xaml.Controls.Grid>(target);
                break;
            case 33:
                global::WinRT.CastExtensions.As<global::Microsoft.UI.Xaml.Controls.Button>(target).Click += this.InstallFolderPickerButton_Click;
                break;
            case 34:
                global::WinRT.CastExtensions.As<global::Microsoft.UI.Xaml.Controls.Button>(target).Click += this.InstallationCloseButton_Click;
                break;
            case 35:
                global::WinRT.CastExtensions.As<global::Microsoft.UI.Xaml.Controls.Button>(target).Click += this.PreviewInstallButton_Click;
                break;
            case 36:
                this.InstallSetupLaunchWithWindowsCheckBox = global::WinRT.CastExtensions.As<global::Microsoft.UI.Xaml.Controls.CheckBox>(target);
                ((global::Microsoft.UI.Xaml.Controls.Primitives.ButtonBase)this.InstallSetupLaunchWithWindowsCheckBox).Click += this.InstallOptionCheckBox_Click;
                break;
            case 37:
                this.InstallSetupDesktopShortcutCheckBox = global::WinRT.CastExtensions.As<global::Microsoft.UI.Xaml.Controls.CheckBox>(target);
                ((global::Microsoft.UI.Xaml.Controls.Primitives.ButtonBase)this.InstallSetupDesktopShortcutCheckBox).Click += this.InstallOptionCheckBox_Click;
                break;
            case 38:
                this.InstallCheckDiskIcon = global::WinRT.CastExtensions.As<global::Microsoft.UI.Xaml.Controls.Image>(target);
                break;
            case 39:
                this.InstallCheckDiskText = global::WinRT.CastExtensions.As<global::Microsoft.UI.Xaml.Controls.TextBlock>(target);
                break;
            case 40:
                this.InstallCheckBuildIcon = global::WinRT.CastExtensions.As<global::Microsoft.UI.Xaml.Controls.Image>(target);
                break;
            case 41:
                this.InstallCheckBuildText = global::WinRT.CastExtensions.As<global::Microsoft.UI.Xaml.Controls.TextBlock>(target);
                break;
            case 42:
                this.InstallCheckMtaIcon = global::WinRT.CastExtensions.As<global::Microsoft.UI.Xaml.Controls.Image>(target);
                break;
            case 43:
                this.InstallCheckMtaText = global::WinRT.CastExtensions.As<global::Microsoft.UI.Xaml.Controls.TextBlock>(target);
                break;
            case 44:
                this.InstallSelectedFolderText = global::WinRT.CastExtensions.As<global::Microsoft.UI.Xaml.Controls.TextBlock>(target);
                break;
            case 45:
                this.InstallSetupHeadlineText = global::WinRT.CastExtensions.As<global::Microsoft.UI.Xaml.Controls.TextBlock>(target);
                break;
            case 46:
                this.InstallSetupDescriptionText = global::WinRT.CastExtensions.As<global::Microsoft.UI.Xaml.Controls.TextBlock>(target);
                break;
            case 47:
                this.InstallSetupTitleText = global::WinRT.CastExtensions.As<global::Microsoft.UI.Xaml.Controls.TextBlock>(target);
                break;
            case 48:
                global::WinRT.CastExtensions.As<global::Microsoft.UI.Xaml.Controls.Button>(target).Click += this.InstallationCloseButton_Click;
                break;
            case 49:
                this.InstallSetupCoverImage = global::WinRT.CastExtensions.As<global::Microsoft.UI.Xaml.Controls.Image>(target);
                break;
            case 50:
                global::WinRT.CastExtensions.As<global::Microsoft.UI.Xaml.Controls.Button>(target).Click += this.InstallationCloseButton_Click;
                break;
            case 51:
                this.InstallCompactForm = global::WinRT.CastExtensions.As<global::Microsoft.UI.Xaml.Controls.Grid>(target);
                break;
            case 52:
                this.InstallCompactProgressContent = global::WinRT.CastExtensions.As<global::Microsoft.UI.Xaml.Controls.Grid>(target);
                break;
            case 53:
                this.InstallProgressPathText = global::WinRT.CastExtensions.As<global::Microsoft.UI.Xaml.Controls.TextBlock>(target);
                break;
            case 54:
                this.InstallProgressPercentText = global::WinRT.CastExtensions.As<global::Microsoft.UI.Xaml.Controls.TextBlock>(target);
                break;
            case 55:
                this.InstallProgressFill = global::WinRT.CastExtensions.As<global::Microsoft.UI.Xaml.Controls.Border>(target);
                break;
            case 56:
                this.InstallCompactTitleText = global::WinRT.CastExtensions.As<global::Microsoft.UI.Xaml.Controls.TextBlock>(target);
                break;
            case 57:
                this.InstallCompactHeadlineText = global::WinRT.CastExtensions.As<global::Microsoft.UI.Xaml.Controls.TextBlock>(target);
                break;
            case 58:
                this.InstallCompactDescriptionText = global::WinRT.CastExtensions.As<global::Microsoft.UI.Xaml.Controls.TextBlock>(target);
                break;
            case 59:
                this.InstallFolderPickerButton = global::WinRT.CastExtensions.As<global::Microsoft.UI.Xaml.Controls.Button>(target);
                ((global::Microsoft.UI.Xaml.Controls.Button)this.InstallFolderPickerButton).Click += this.InstallFolderPickerButton_Click;
                break;
            case 60:
                this.InstallDeferredControls = global::WinRT.CastExtensions.As<global::Microsoft.UI.Xaml.Controls.Grid>(target);
                break;
            case 61:
                global::WinRT.CastExtensions.As<global::Microsoft.UI.Xaml.Controls.Button>(target).Click += this.InstallationCloseButton_Click;
                break;
            case 62:
                this.InstallPreviewButton = global::WinRT.CastExtensions.As<global::Microsoft.UI.Xaml.Controls.Button>(target);
                ((global::Microsoft.UI.Xaml.Controls.Primitives.ButtonBase)this.InstallPreviewButton).Click += this.PreviewInstallButton_Click;
                break;
            case 63:
                global::WinRT.CastExtensions.As<global::Microsoft.UI.Xaml.Controls.Button>(target).Click += this.InstallOptionCheckBox_Click;
                break;
            case 64:
                global::WinRT.CastExtensions.As<global::Microsoft.UI.Xaml.Controls.Button>(target).Click += this.InstallOptionCheckBox_Click;
                break;
            case 65:
                this.InstallFolderPickerText = global::WinRT.CastExtensions.As<global::Microsoft.UI.Xaml.Controls.TextBlock>(target);
                break;
            case 66:
                this.InstallCompactCoverImage = global::WinRT.CastExtensions.As<global::Microsoft.UI.Xaml.Controls.Image>(target);
                break;
            case 67:
                this.InstallChoiceView = global::WinRT.CastExtensions.As<global::Microsoft.UI.Xaml.Controls.StackPanel>(target);
                break;
            case 68:
                this.InstallPathView = global::WinRT.CastExtensions.As<global::Microsoft.UI.Xaml.Controls.StackPanel>(target);
                break;
            case 69:
                this.InstallOptionalView = global::WinRT.CastExtensions.As<global::Microsoft.UI.Xaml.Controls.StackPanel>(target);
                break;
            case 70:
                this.NewInstallProgressView = global::WinRT.CastExtensions.As<global::Microsoft.UI.Xaml.Controls.Grid>(target);
                break;
            case 71:
                this.InstallChoiceBackButton = global::WinRT.CastExtensions.As<global::Microsoft.UI.Xaml.Controls.Button>(target);
                ((global::Microsoft.UI.Xaml.Controls.Primitives.ButtonBase)this.InstallChoiceBackButton).Click += this.InstallationCloseButton_Click;
                break;
            case 72:
                this.InstallSocialLinksPanel = global::WinRT.CastExtensions.As<global::Microsoft.UI.Xaml.Controls.StackPanel>(target);
                break;
            case 73:
                this.NewInstallProgressImage = global::WinRT.CastExtensions.As<global::Microsoft.UI.Xaml.Media.ImageBrush>(target);
                break;
            case 74:
                global::WinRT.CastExtensions.As<global::Microsoft.UI.Xaml.Controls.Button>(target).Click += this.CancelInstall_Click;
                break;
            case 75:
                this.InstallPauseButton = global::WinRT.CastExtensions.As<global::Microsoft.UI.Xaml.Controls.Button>(target);
                ((global::Microsoft.UI.Xaml.Controls.Primitives.ButtonBase)this.InstallPauseButton).Click += this.PauseInstall_Click;
                break;
            case 76:
                this.InstallStepIcon4 = global::WinRT.CastExtensions.As<global::Microsoft.UI.Xaml.Controls.Image>(target);
                break;
            case 77:
                this.InstallStepText4 = global::WinRT.CastExtensions.As<global::Microsoft.UI.Xaml.Controls.TextBlock>(target);
                break;
            case 78:
                this.InstallStepIcon3 = global::WinRT.CastExtensions.As<global::Microsoft.UI.Xaml.Controls.Image>(target);
                break;
            case 79:
                this.InstallStepText3 = global::WinRT.CastExtensions.As<global::Microsoft.UI.Xaml.Controls.TextBlock>(target);
                break;
            case 80:
                this.InstallStepIcon2 = global::WinRT.CastExtensions.As<global::Microsoft.UI.Xaml.Controls.Image>(target);
                break;
            case 81:
                this.InstallStepText2 = global::WinRT.CastExtensions.As<global::Microsoft.UI.Xaml.Controls.TextBlock>(target);
                break;
            case 82:
                this.InstallStepIcon1 = global::WinRT.CastExtensions.As<global::Microsoft.UI.Xaml.Controls.Image>(target);
                break;
            case 83:
                this.InstallStepText1 = global::WinRT.CastExtensions.As<global::Microsoft.UI.Xaml.Controls.TextBlock>(target);
                break;
            case 84:
                this.InstallLiveTotal = global::WinRT.CastExtensions.As<global::Microsoft.UI.Xaml.Controls.TextBlock>(target);
                break;
            case 85:
                this.InstallLiveBytes = global::WinRT.CastExtensions.As<global::Microsoft.UI.Xaml.Controls.TextBlock>(target);
                break;
            case 86:
                this.InstallLiveEta = global::WinRT.CastExtensions.As<global::Microsoft.UI.Xaml.Controls.TextBlock>(target);
                break;
            case 87:
                this.InstallLiveSpeed = global::WinRT.CastExtensions.As<global::Microsoft.UI.Xaml.Controls.TextBlock>(target);
                break;
            case 88:
                this.InstallLiveStage = global::WinRT.CastExtensions.As<global::Microsoft.UI.Xaml.Controls.TextBlock>(target);
                break;
            case 89:
                this.InstallLivePercent = global::WinRT.CastExtensions.As<global::Microsoft.UI.Xaml.Controls.TextBlock>(target);
                break;
            case 90:
                this.InstallLiveFill = global::WinRT.CastExtensions.As<global::Microsoft.UI.Xaml.Controls.Border>(target);
                break;
            case 91:
                this.OptionalPackagesPanel = global::WinRT.CastExtensions.As<global::Microsoft.UI.Xaml.Controls.StackPanel>(target);
                break;
            case 92:
                global::WinRT.CastExtensions.As<global::Microsoft.UI.Xaml.Controls.Button>(target).Click += this.InstallOptionalSkip_Click;
                break;
            case 93:
                global::WinRT.CastExtensions.As<global::Microsoft.UI.Xaml.Controls.Button>(target).Click += this.InstallFinish_Click;
                break;
            case 94:
                this.NewDiskPanel = global::WinRT.CastExtensions.As<global::Microsoft.UI.Xaml.Controls.Border>(target);
                break;
            case 95:
                this.InstallOptionsPanel = global::WinRT.CastExtensions.As<global::Microsoft.UI.Xaml.Controls.Border>(target);
                break;
            case 96:
                global::WinRT.CastExtensions.As<global::Microsoft.UI.Xaml.Controls.Button>(target).Click += this.InstallBackToChoice_Click;
                break;
            case 97:
                this.InstallContinueButton = global::WinRT.CastExtensions.As<global::Microsoft.UI.Xaml.Controls.Button>(target);
                ((global::Microsoft.UI.Xaml.Controls.Primitives.ButtonBase)this.InstallContinueButton).Click += this.InstallContinue_Click;
                break;
            case 98:
                this.InstallShortcutOption = global::WinRT.CastExtensions.As<global::Microsoft.UI.Xaml.Controls.CheckBox>(target);
                break;
            case 99:
                this.InstallStartupOption = global::WinRT.CastExtensions.As<global::Microsoft.UI.Xaml.Controls.CheckBox>(target);
                break;
            case 100:
                this.NewDiskText = global::WinRT.CastExtensions.As<global::Microsoft.UI.Xaml.Controls.TextBlock>(target);
                break;
            case 101:
                this.NewDiskFreeText = global::WinRT.CastExtensions.As<global::Microsoft.UI.Xaml.Controls.TextBlock>(target);
                break;
            case 102:
                this.NewDiskNeedText = global::WinRT.CastExtensions.As<global::Microsoft.UI.Xaml.Controls.TextBlock>(target);
                break;
            case 103:
                this.NewDiskNeedRun = global::WinRT.CastExtensions.As<global::Microsoft.UI.Xaml.Documents.Run>(target);
                break;
            case 104:
                this.NewDiskNeedTail = global::WinRT.CastExtensions.As<global::Microsoft.UI.Xaml.Documents.Run>(target);
                break;
            case 105:
                this.NewDiskNeedBar = global::WinRT.CastExtensions.As<global::Microsoft.UI.Xaml.Controls.Border>(target);
                break;
            case 106:
                this.NewDiskUsedBar = global::WinRT.CastExtensions.As<global::Microsoft.UI.Xaml.Controls.Border>(target);
                break;
            case 107:
                this.NewInstallPath = global::WinRT.CastExtensions.As<global::Microsoft.UI.Xaml.Controls.TextBox>(target);
                break;
            case 108:
                global::WinRT.CastExtensions.As<global::Microsoft.UI.Xaml.Controls.Button>(target).Click += this.NewInstallPickFolder_Click;
                break;
            case 109:
                this.NewInstallTitle = global::WinRT.CastExtensions.As<global::Microsoft.UI.Xaml.Controls.TextBlock>(target);
                break;
            case 110:
                this.NewInstallDescription = global::WinRT.CastExtensions.As<global::Microsoft.UI.Xaml.Controls.TextBlock>(target);
                break;
            case 111:
                this.ChooseAutomaticCard = global::WinRT.CastExtensions.As<global::Microsoft.UI.Xaml.Controls.Button>(target);
                ((global::Microsoft.UI.Xaml.Controls.Primitives.ButtonBase)this.ChooseAutomaticCard).Click += this.ChooseAutomaticInstall_Click;
                break;
            case 112:
                this.ChooseExistingCard = global::WinRT.CastExtensions.As<global::Microsoft.UI.Xaml.Controls.Button>(target);
                ((global::Microsoft.UI.Xaml.Controls.Primitives.ButtonBase)this.ChooseExistingCard).Click += this.ChooseExistingInstall_Click;
                break;
            case 113:
                this.SettingsSmallButton = global::WinRT.CastExtensions.As<global::Microsoft.UI.Xaml.Controls.Button>(target);
                break;
            case 114:
                this.SettingsMediumButton = global::WinRT.CastExtensions.As<global::Microsoft.UI.Xaml.Controls.Button>(target);
                break;
            case 115:
                this.SettingsLargeButton = global::WinRT.CastExtensions.As<global::Microsoft.UI.Xaml.Controls.Button>(target);
                break;
            case 116:
                this.SettingsGeneralPanel = global::WinRT.CastExtensions.As<global::Microsoft.UI.Xaml.Controls.StackPanel>(target);
                break;
            case 117:
                this.SettingsLegalPanel = global::WinRT.CastExtensions.As<global::Microsoft.UI.Xaml.Controls.StackPanel>(target);
                break;
            case 118:
                this.SettingsAccountPanel = global::WinRT.CastExtensions.As<global::Microsoft.UI.Xaml.Controls.StackPanel>(target);
                break;
            case 119:
                this.SettingsIntegrationsPanel = global::WinRT.CastExtensions.As<global::Microsoft.UI.Xaml.Controls.StackPanel>(target);
                break;
            case 120:
                this.AboutSocialButton = global::WinRT.CastExtensions.As<global::Microsoft.UI.Xaml.Controls.Button>(target);
                ((global::Microsoft.UI.Xaml.Controls.Primitives.ButtonBase)this.AboutSocialButton).Click += this.ManageAccountButton_Click;
                break;
            case 121:
                this.MtaStatusButton = global::WinRT.CastExtensions.As<global::Microsoft.UI.Xaml.Controls.Button>(target);
                ((global::Microsoft.UI.Xaml.Controls.Primitives.ButtonBase)this.MtaStatusButton).Click += this.ShowMtaStatus_Click;
                break;
            case 122:
                this.CheckUpdateButton = global::WinRT.CastExtensions.As<global::Microsoft.UI.Xaml.Controls.Button>(target);
                ((global::Microsoft.UI.Xaml.Controls.Primitives.ButtonBase)this.CheckUpdateButton).Click += this.CheckUpdate_Click;
                break;
            case 123:
                this.SettingsVersionText = global::WinRT.CastExtensions.As<global::Microsoft.UI.Xaml.Controls.TextBlock>(target);
                break;
            case 124:
                this.LogoutSettingButton = global::WinRT.CastExtensions.As<global::Microsoft.UI.Xaml.Controls.Button>(target);
                ((global::Microsoft.UI.Xaml.Controls.Primitives.ButtonBase)this.LogoutSettingButton).Click += this.LogoutButton_Click;
                break;
            case 125:
                this.AutoLoginSettingButton = global::WinRT.CastExtensions.As<global::Microsoft.UI.Xaml.Controls.Button>(target);
                ((global::Microsoft.UI.Xaml.Controls.Primitives.ButtonBase)this.AutoLoginSettingButton).Click += this.ToggleAutoLogin_Click;
                break;
            case 126:
                this.ManageAccountSettingButton = global::WinRT.CastExtensions.As<global::Microsoft.UI.Xaml.Controls.Button>(target);
                ((global::Microsoft.UI.Xaml.Controls.Primitives.ButtonBase)this.ManageAccountSettingButton).Click += this.ManageAccountButton_Click;
                break;
            case 127:
                this.InstalledServersPanel = global::WinRT.CastExtensions.As<global::Microsoft.UI.Xaml.Controls.StackPanel>(target);
                break;
            case 128:
                this.OptionalSettingButton = global::WinRT.CastExtensions.As<global::Microsoft.UI.Xaml.Controls.Button>(target);
                ((global::Microsoft.UI.Xaml.Controls.Primitives.ButtonBase)this.OptionalSettingButton).Click += this.UnavailableSetting_Click;
                break;
            case 129:
                this.ShortcutSettingButton = global::WinRT.CastExtensions.As<global::Microsoft.UI.Xaml.Controls.Button>(target);
                ((global::Microsoft.UI.Xaml.Controls.Primitives.ButtonBase)this.ShortcutSettingButton).Click += this.CreateShortcut_Click;
                break;
            case 130:
                this.MtaLocationButton = global::WinRT.CastExtensions.As<global::Microsoft.UI.Xaml.Controls.Button>(target);
                ((global::Microsoft.UI.Xaml.Controls.Primitives.ButtonBase)this.MtaLocationButton).Click += this.UnavailableSetting_Click;
                break;
            case 131:
                this.NotificationSettingButton = global::WinRT.CastExtensions.As<global::Microsoft.UI.Xaml.Controls.Button>(target);
                ((global::Microsoft.UI.Xaml.Controls.Primitives.ButtonBase)this.NotificationSettingButton).Click += this.ToggleNotifications_Click;
                break;
            case 132:
                this.QuitLauncherButton = global::WinRT.CastExtensions.As<global::Microsoft.UI.Xaml.Controls.Button>(target);
                ((global::Microsoft.UI.Xaml.Controls.Primitives.ButtonBase)this.QuitLauncherButton).Click += this.QuitLauncher_Click;
                break;
            case 133:
                this.SoundsSettingButton = global::WinRT.CastExtensions.As<global::Microsoft.UI.Xaml.Controls.Button>(target);
                ((global::Microsoft.UI.Xaml.Controls.Primitives.ButtonBase)this.SoundsSettingButton).Click += this.ToggleSounds_Click;
                break;
            case 134:
                this.StartupSettingButton = global::WinRT.CastExtensions.As<global::Microsoft.UI.Xaml.Controls.Button>(target);
                ((global::Microsoft.UI.Xaml.Controls.Primitives.ButtonBase)this.StartupSettingButton).Click += this.ToggleStartup_Click;
                break;
            case 135:
                this.LanguageDropdown = global::WinRT.CastExtensions.As<global::Pridevio.Launcher.Controls.PridevioDropdown>(target);
                break;
            case 136:
                this.SettingsAccountNameText = global::WinRT.CastExtensions.As<global::Microsoft.UI.Xaml.Controls.TextBlock>(target);
                break;
            case 137:
                this.SettingsAccountEmailText = global::WinRT.CastExtensions.As<global::Microsoft.UI.Xaml.Controls.TextBlock>(target);
                break;
            case 138:
                this.SettingsAvatarImage = global::WinRT.CastExtensions.As<global::Microsoft.UI.Xaml.Controls.Image>(target);
                break;
            case 139:
                this.SettingsCloseButton = global::WinRT.CastExtensions.As<global::Microsoft.UI.Xaml.Controls.Button>(target);
                ((global::Microsoft.UI.Xaml.Controls.Primitives.ButtonBase)this.SettingsCloseButton).Click += this.SettingsCloseButton_Click;
                break;
            case 140:
                this.SettingsGeneralTab = global::WinRT.CastExtensions.As<global::Microsoft.UI.Xaml.Controls.Button>(target);
                ((global::Microsoft.UI.Xaml.Controls.Primitives.ButtonBase)this.SettingsGeneralTab).Click += this.SettingsTab_Click;
                break;
            case 141:
                this.SettingsLegalTab = global::WinRT.CastExtensions.As<global::Microsoft.UI.Xaml.Controls.Button>(target);
                ((global::Microsoft.UI.Xaml.Controls.Primitives.ButtonBase)this.SettingsLegalTab).Click += this.SettingsTab_Click;
                break;
            case 142:
                this.SettingsAccountTab = global::WinRT.CastExtensions.As<global::Microsoft.UI.Xaml.Controls.Button>(target);
                ((global::Microsoft.UI.Xaml.Controls.Primitives.ButtonBase)this.SettingsAccountTab).Click += this.SettingsTab_Click;
                break;
            case 143:
                this.SettingsIntegrationsTab = global::WinRT.CastExtensions.As<global::Microsoft.UI.Xaml.Controls.Button>(target);
                ((global::Microsoft.UI.Xaml.Controls.Primitives.ButtonBase)this.SettingsIntegrationsTab).Click += this.SettingsTab_Click;
                break;
            case 144:
                this.SettingsIntegrationsTabIcon = global::WinRT.CastExtensions.As<global::Microsoft.UI.Xaml.Controls.Image>(target);
                break;
            case 145:
                this.SettingsAccountTabIcon = global::WinRT.CastExtensions.As<global::Microsoft.UI.Xaml.Controls.Image>(target);
                break;
            case 146:
                this.SettingsLegalTabIcon = global::WinRT.CastExtensions.As<global::Microsoft.UI.Xaml.Controls.Image>(target);
                break;
            case 147:
                this.SettingsGeneralTabIcon = global::WinRT.CastExtensions.As<global::Microsoft.UI.Xaml.Controls.Image>(target);
                break;
            case 148:
                this.SettingsCloseButtonIcon = global::WinRT.CastExtensions.As<global::Microsoft.UI.Xaml.Controls.Image>(target);
                break;
            case 149:
                this.HomeBackgroundImageBack = global::WinRT.CastExtensions.As<global::Microsoft.UI.Xaml.Controls.Image>(target);
                break;
            case 150:
                this.HomeBackgroundImage = global::WinRT.CastExtensions.As<global::Microsoft.UI.Xaml.Controls.Image>(target);
                break;
            case 151:
                this.HomeSkeletonView = global::WinRT.CastExtensions.As<global::Microsoft.UI.Xaml.Controls.Grid>(target);
                break;
            case 152:
                this.HomeContent = global::WinRT.CastExtensions.As<global::Microsoft.UI.Xaml.Controls.Grid>(target);
                break;
            case 153:
                this.EmptyCatalogView = global::WinRT.CastExtensions.As<global::Microsoft.UI.Xaml.Controls.Grid>(target);
                break;
            case 154:
                global::WinRT.CastExtensions.As<global::Microsoft.UI.Xaml.Controls.Button>(target).Click += this.LogoutButton_Click;
                break;
            case 155:
                this.SocialLinksPanel = global::WinRT.CastExtensions.As<global::Microsoft.UI.Xaml.Controls.StackPanel>(target);
                break;
            case 156:
                this.HomeLogoImage = global::WinRT.CastExtensions.As<global::Microsoft.UI.Xaml.Controls.Image>(target);
                break;
            case 157:
                this.HomeServerTitleText = global::WinRT.CastExtensions.As<global::Microsoft.UI.Xaml.Controls.TextBlock>(target);
                break;
            case 158:
                this.HomePlatformLogoImage = global::WinRT.CastExtensions.As<global::Microsoft.UI.Xaml.Controls.Image>(target);
                break;
            case 159:
                this.HomePlatformText = global::WinRT.CastExtensions.As<global::Microsoft.UI.Xaml.Controls.TextBlock>(target);
                break;
            case 160:
                this.HomeVersionText = global::WinRT.CastExtensions.As<global::Microsoft.UI.Xaml.Controls.TextBlock>(target);
                break;
            case 161:
                this.InstallButton = global::WinRT.CastExtensions.As<global::Microsoft.UI.Xaml.Controls.Button>(target);
                ((global::Microsoft.UI.Xaml.Controls.Primitives.ButtonBase)this.InstallButton).Click += this.InstallButton_Click;
                break;
            case 162:
                this.HomeActionStatus = global::WinRT.CastExtensions.As<global::Microsoft.UI.Xaml.Controls.TextBlock>(target);
                break;
            case 163:
                this.HomeActionStatusInfo = global::WinRT.CastExtensions.As<global::Microsoft.UI.Xaml.Controls.Image>(target);
                break;
            case 164:
                this.HomeActionStatusUpdate = global::WinRT.CastExtensions.As<global::Microsoft.UI.Xaml.Shapes.Path>(target);
                break;
            case 165:
                this.HomeActionStatusIcon = global::WinRT.CastExtensions.As<global::Microsoft.UI.Xaml.Controls.Grid>(target);
                break;
            case 166:
                this.FeaturedNewsButton = global::WinRT.CastExtensions.As<global::Microsoft.UI.Xaml.Controls.Button>(target);
                ((global::Microsoft.UI.Xaml.Controls.Primitives.ButtonBase)this.FeaturedNewsButton).Click += this.FeaturedNews_Click;
                break;
            case 167:
                this.NewsList = global::WinRT.CastExtensions.As<global::Microsoft.UI.Xaml.Controls.ListView>(target);
                ((global::Microsoft.UI.Xaml.Controls.Primitives.Selector)this.NewsList).SelectionChanged += this.NewsList_SelectionChanged;
                break;
            case 169:
                this.FeaturedNewsImage = global::WinRT.CastExtensions.As<global::Microsoft.UI.Xaml.Controls.Image>(target);
                break;
            case 170:
                this.FeaturedNewsTitle = global::WinRT.CastExtensions.As<global::Microsoft.UI.Xaml.Controls.TextBlock>(target);
                break;
            case 171:
                this.FeaturedNewsSummary = global::WinRT.CastExtensions.As<global::Microsoft.UI.Xaml.Controls.TextBlock>(target);
                break;
            case 172:
                this.ChannelSelector = global::WinRT.CastExtensions.As<global::Pridevio.Launcher.Controls.PridevioDropdown>(target);
                break;
            case 173:
                this.QueueCancelButton = global::WinRT.CastExtensions.As<global::Microsoft.UI.Xaml.Controls.Button>(target);
                ((global::Microsoft.UI.Xaml.Controls.Primitives.ButtonBase)this.QueueCancelButton).Click += this.QueueCancelButton_Click;
                break;
            case 174:
                this.HomeOnlineText = global::WinRT.CastExtensions.As<global::Microsoft.UI.Xaml.Controls.TextBlock>(target);
                break;
            case 175:
                this.AuthenticatedVersionText = global::WinRT.CastExtensions.As<global::Microsoft.UI.Xaml.Controls.TextBlock>(target);
                break;
            case 176:
                this.ProfileSettingsButton = global::WinRT.CastExtensions.As<global::Microsoft.UI.Xaml.Controls.Button>(target);
                ((global::Microsoft.UI.Xaml.Controls.Primitives.ButtonBase)this.ProfileSettingsButton).Click += this.OpenSettingsButton_Click;
                break;
            case 177:
                this.HomeAccountNameText = global::WinRT.CastExtensions.As<global::Microsoft.UI.Xaml.Controls.TextBlock>(target);
                break;
            case 178:
                this.HomeAccountHandleText = global::WinRT.CastExtensions.As<global::Microsoft.UI.Xaml.Controls.TextBlock>(target);
                break;
            case 179:
                this.HomeAvatarImage = global::WinRT.CastExtensions.As<global::Microsoft.UI.Xaml.Controls.Image>(target);
                break;
            case 180:
                this.LibraryList = global::WinRT.CastExtensions.As<global::Microsoft.UI.Xaml.Controls.ListView>(target);
                ((global::Microsoft.UI.Xaml.Controls.Primitives.Selector)this.LibraryList).SelectionChanged += this.LibraryList_SelectionChanged;
                break;
            case 181:
                this.UnavailableLibraryTitle = global::WinRT.CastExtensions.As<global::Microsoft.UI.Xaml.Controls.TextBlock>(target);
                break;
            case 182:
                this.UnavailableLibraryList = global::WinRT.CastExtensions.As<global::Microsoft.UI.Xaml.Controls.ListView>(target);
                break;
            case 183:
                this.LoginVersionText = global::WinRT.CastExtensions.As<global::Microsoft.UI.Xaml.Controls.TextBlock>(target);
                break;
            case 184:
                this.CredentialsPanel = global::WinRT.CastExtensions.As<global::Microsoft.UI.Xaml.Controls.StackPanel>(target);
                break;
            case 185:
                this.TwoFactorPanel = global::WinRT.CastExtensions.As<global::Microsoft.UI.Xaml.Controls.StackPanel>(target);
                break;
            case 186:
                this.TwoFactorCodeTextBox = global::WinRT.CastExtensions.As<global::Microsoft.UI.Xaml.Controls.TextBox>(target);
                break;
            case 187:
                this.TwoFactorButton = global::WinRT.CastExtensions.As<global::Microsoft.UI.Xaml.Controls.Button>(target);
                ((global::Microsoft.UI.Xaml.Controls.Primitives.ButtonBase)this.TwoFactorButton).Click += this.TwoFactorButton_Click;
                break;
            case 188:
                global::WinRT.CastExtensions.As<global::Microsoft.UI.Xaml.Controls.Button>(target).Click += this.BackToLoginButton_Click;
                break;
            case 189:
                this.Otp1 = global::WinRT.CastExtensions.As<global::Microsoft.UI.Xaml.Controls.TextBox>(target);
                ((global::Microsoft.UI.Xaml.Controls.TextBox)this.Otp1).TextChanged += this.Otp_TextChanged;
                ((global::Microsoft.UI.Xaml.UIElement)this.Otp1).KeyDown += this.Otp_KeyDown;
                break;
            case 190:
                this.Otp2 = global::WinRT.CastExtensions.As<global::Microsoft.UI.Xaml.Controls.TextBox>(target);
                ((global::Microsoft.UI.Xaml.Controls.TextBox)this.Otp2).TextChanged += this.Otp_TextChanged;
                ((global::Microsoft.UI.Xaml.UIElement)this.Otp2).KeyDown += this.Otp_KeyDown;
                break;
            case 191:
                this.Otp3 = global::WinRT.CastExtensions.As<global::Microsoft.UI.Xaml.Controls.TextBox>(target);
                ((global::Microsoft.UI.Xaml.Controls.TextBox)this.Otp3).TextChanged += this.Otp_TextChanged;
                ((global::Microsoft.UI.Xaml.UIElement)this.Otp3).KeyDown += this.Otp_KeyDown;
                break;
            case 192:
                this.Otp4 = global::WinRT.CastExtensions.As<global::Microsoft.UI.Xaml.Controls.TextBox>(target);
                ((global::Microsoft.UI.Xaml.Controls.TextBox)this.Otp4).TextChanged += this.Otp_TextChanged;
                ((global::Microsoft.UI.Xaml.UIElement)this.Otp4).KeyDown += this.Otp_KeyDown;
                break;
            case 193:
                this.Otp5 = global::WinRT.CastExtensions.As<global::Microsoft.UI.Xaml.Controls.TextBox>(target);
                ((global::Microsoft.UI.Xaml.Controls.TextBox)this.Otp5).TextChanged += this.Otp_TextChanged;
                ((global::Microsoft.UI.Xaml.UIElement)this.Otp5).KeyDown += this.Otp_KeyDown;
                break;
            case 194:
                this.Otp6 = global::WinRT.CastExtensions.As<global::Microsoft.UI.Xaml.Controls.TextBox>(target);
                ((global::Microsoft.UI.Xaml.Controls.TextBox)this.Otp6).TextChanged += this.Otp_TextChanged;
                ((global::Microsoft.UI.Xaml.UIElement)this.Otp6).KeyDown += this.Otp_KeyDown;
                break;
            case 195:
                this.LoginTitleText = global::WinRT.CastExtensions.As<global::Microsoft.UI.Xaml.Controls.TextBlock>(target);
                break;
            case 196:
                this.LoginSubtitleText = global::WinRT.CastExtensions.As<global::Microsoft.UI.Xaml.Controls.TextBlock>(target);
                break;
            case 197:
                this.UserTextBox = global::WinRT.CastExtensions.As<global::Microsoft.UI.Xaml.Controls.TextBox>(target);
                ((global::Microsoft.UI.Xaml.Controls.TextBox)this.UserTextBox).TextChanged += this.LoginInputChanged;
                ((global::Microsoft.UI.Xaml.UIElement)this.UserTextBox).KeyDown += this.Input_KeyDown;
                break;
            case 198:
                this.LoginButton = global::WinRT.CastExtensions.As<global::Microsoft.UI.Xaml.Controls.Button>(target);
                ((global::Microsoft.UI.Xaml.Controls.Primitives.ButtonBase)this.LoginButton).Click += this.LoginButton_Click;
                break;
            case 199:
                global::WinRT.CastExtensions.As<global::Microsoft.UI.Xaml.Controls.Button>(target).Click += this.RegisterButton_Click;
                break;
            case 200:
                this.RememberSessionCheckBox = global::WinRT.CastExtensions.As<global::Microsoft.UI.Xaml.Controls.CheckBox>(target);
                ((global::Microsoft.UI.Xaml.Controls.Primitives.ButtonBase)this.RememberSessionCheckBox).Click += this.RememberSessionCheckBox_Click;
                break;
            case 201:
                global::WinRT.CastExtensions.As<global::Microsoft.UI.Xaml.Controls.Button>(target).Click += this.ForgotPasswordButton_Click;
                break;
            case 202:
                this.PasswordBox = global::WinRT.CastExtensions.As<global::Microsoft.UI.Xaml.Controls.PasswordBox>(target);
                ((global::Microsoft.UI.Xaml.Controls.PasswordBox)this.PasswordBox).PasswordChanged += this.PasswordBox_PasswordChanged;
                ((global::Microsoft.UI.Xaml.UIElement)this.PasswordBox).KeyDown += this.Input_KeyDown;
                break;
            case 203:
                this.VisiblePasswordTextBox = global::WinRT.CastExtensions.As<global::Microsoft.UI.Xaml.Controls.TextBox>(target);
                ((global::Microsoft.UI.Xaml.Controls.TextBox)this.VisiblePasswordTextBox).TextChanged += this.VisiblePasswordTextBox_TextChanged;
                ((global::Microsoft.UI.Xaml.UIElement)this.VisiblePasswordTextBox).KeyDown += this.Input_KeyDown;
                break;
            case 204:
                this.ShowPasswordButton = global::WinRT.CastExtensions.As<global::Microsoft.UI.Xaml.Controls.Button>(target);
                ((global::Microsoft.UI.Xaml.Controls.Primitives.ButtonBase)this.ShowPasswordButton).Click += this.ShowPasswordButton_Click;
                ((global::Microsoft.UI.Xaml.UIElement)this.ShowPasswordButton).PointerEntered += this.ShowPasswordButton_PointerEntered;
                ((global::Microsoft.UI.Xaml.UIElement)this.ShowPasswordButton).PointerExited += this.ShowPasswordButton_PointerExited;
                break;
            case 205:
                this.PasswordHiddenIcon = global::WinRT.CastExtensions.As<global::Microsoft.UI.Xaml.Controls.Image>(target);
                break;
            case 206:
                this.PasswordHiddenHoverIcon = global::WinRT.CastExtensions.As<global::Microsoft.UI.Xaml.Controls.Image>(target);
                break;
            case 207:
                this.PasswordRevealedIcon = global::WinRT.CastExtensions.As<global::Microsoft.UI.Xaml.Controls.Image>(target);
                break;
            case 208:
                this.LoadingVersionText = global::WinRT.CastExtensions.As<global::Microsoft.UI.Xaml.Controls.TextBlock>(target);
                break;
            case 209:
                this.LoadingStatusText = global::WinRT.CastExtensions.As<global::Microsoft.UI.Xaml.Controls.TextBlock>(target);
                break;
            case 210:
                this.LoadingBarFill = global::WinRT.CastExtensions.As<global::Microsoft.UI.Xaml.Controls.Border>(target);
                break;
        }
        this._contentLoaded = true;
    }
}
