namespace DeviceHub.App.DeviceHub_App_XamlTypeInfo
{
    /// <summary>
    /// XamlTypeInfoProvider
    /// </summary>
    internal partial class XamlTypeInfoProvider
    {
    private object get_169_FtuReminderSelectionControl_IconData(object instance) {
            global::DeviceHub.App.TreasureTag.UserControls.FtuReminderSelectionControl that = (global::DeviceHub.App.TreasureTag.UserControls.FtuReminderSelectionControl)instance;
            return that.IconData;
        }
    private object get_170_TagIconData_Index(object instance) {
            global::Common.TreasureTag.TagIconData that = (global::Common.TreasureTag.TagIconData)instance;
            return that.Index;
        }
        private void set_170_TagIconData_Index(object instance, object Value) {
            global::Common.TreasureTag.TagIconData that = (global::Common.TreasureTag.TagIconData)instance;
            that.Index = (int)Value;
        }
    private object get_171_TagIconData_ImagePath(object instance) {
            global::Common.TreasureTag.TagIconData that = (global::Common.TreasureTag.TagIconData)instance;
            return that.ImagePath;
        }
        private void set_171_TagIconData_ImagePath(object instance, object Value) {
            global::Common.TreasureTag.TagIconData that = (global::Common.TreasureTag.TagIconData)instance;
            that.ImagePath = (string)Value;
        }
    private object get_172_TagIconData_DarkImagePath(object instance) {
            global::Common.TreasureTag.TagIconData that = (global::Common.TreasureTag.TagIconData)instance;
            return that.DarkImagePath;
        }
        private void set_172_TagIconData_DarkImagePath(object instance, object Value) {
            global::Common.TreasureTag.TagIconData that = (global::Common.TreasureTag.TagIconData)instance;
            that.DarkImagePath = (string)Value;
        }
    private object get_173_TagIconData_IsSelected(object instance) {
            global::Common.TreasureTag.TagIconData that = (global::Common.TreasureTag.TagIconData)instance;
            return that.IsSelected;
        }
        private void set_173_TagIconData_IsSelected(object instance, object Value) {
            global::Common.TreasureTag.TagIconData that = (global::Common.TreasureTag.TagIconData)instance;
            that.IsSelected = (bool)Value;
        }
    private object get_174_TagIconData_BackgroundColor(object instance) {
            global::Common.TreasureTag.TagIconData that = (global::Common.TreasureTag.TagIconData)instance;
            return that.BackgroundColor;
        }
        private void set_174_TagIconData_BackgroundColor(object instance, object Value) {
            global::Common.TreasureTag.TagIconData that = (global::Common.TreasureTag.TagIconData)instance;
            that.BackgroundColor = (global::Windows.UI.Xaml.Media.SolidColorBrush)Value;
        }
    private object get_175_TagIconData_Opacity(object instance) {
            global::Common.TreasureTag.TagIconData that = (global::Common.TreasureTag.TagIconData)instance;
            return that.Opacity;
        }
        private void set_175_TagIconData_Opacity(object instance, object Value) {
            global::Common.TreasureTag.TagIconData that = (global::Common.TreasureTag.TagIconData)instance;
            that.Opacity = (double)Value;
        }
    private object get_176_FtuReminderSelectionControl_DeviceAddress(object instance) {
            global::DeviceHub.App.TreasureTag.UserControls.FtuReminderSelectionControl that = (global::DeviceHub.App.TreasureTag.UserControls.FtuReminderSelectionControl)instance;
            return that.DeviceAddress;
        }
        private void set_176_FtuReminderSelectionControl_DeviceAddress(object instance, object Value) {
            global::DeviceHub.App.TreasureTag.UserControls.FtuReminderSelectionControl that = (global::DeviceHub.App.TreasureTag.UserControls.FtuReminderSelectionControl)instance;
            that.DeviceAddress = (ulong)Value;
        }
    private object get_177_FtuProximityAnimationControl__deviceId(object instance) {
            global::DeviceHub.App.TreasureTag.UserControls.FtuProximityAnimationControl that = (global::DeviceHub.App.TreasureTag.UserControls.FtuProximityAnimationControl)instance;
            return that._deviceId;
        }
    private object get_178_FtuButtonAnimationControl__deviceId(object instance) {
            global::DeviceHub.App.TreasureTag.UserControls.FtuButtonAnimationControl that = (global::DeviceHub.App.TreasureTag.UserControls.FtuButtonAnimationControl)instance;
            return that._deviceId;
        }
    private object get_179_TreasureTagFtuPage_NavigationHelper(object instance) {
            global::DeviceHub.App.TreasureTag.Pages.TreasureTagFtuPage that = (global::DeviceHub.App.TreasureTag.Pages.TreasureTagFtuPage)instance;
            return that.NavigationHelper;
        }
    private object get_180_TreasureTagFtuPage_DefaultViewModel(object instance) {
            global::DeviceHub.App.TreasureTag.Pages.TreasureTagFtuPage that = (global::DeviceHub.App.TreasureTag.Pages.TreasureTagFtuPage)instance;
            return that.DefaultViewModel;
        }
    private object get_181_ConsentMissingControl_DialogBackground(object instance) {
            global::DeviceHub.App.UserControls.ConsentMissingControl that = (global::DeviceHub.App.UserControls.ConsentMissingControl)instance;
            return that.DialogBackground;
        }
        private void set_181_ConsentMissingControl_DialogBackground(object instance, object Value) {
            global::DeviceHub.App.UserControls.ConsentMissingControl that = (global::DeviceHub.App.UserControls.ConsentMissingControl)instance;
            that.DialogBackground = (global::Windows.UI.Xaml.Media.Brush)Value;
        }
    private object get_182_ConsentMissingControl_SettingsUri(object instance) {
            global::DeviceHub.App.UserControls.ConsentMissingControl that = (global::DeviceHub.App.UserControls.ConsentMissingControl)instance;
            return that.SettingsUri;
        }
        private void set_182_ConsentMissingControl_SettingsUri(object instance, object Value) {
            global::DeviceHub.App.UserControls.ConsentMissingControl that = (global::DeviceHub.App.UserControls.ConsentMissingControl)instance;
            that.SettingsUri = (string)Value;
        }
    private object get_183_ConsentMissingControl_ButtonText(object instance) {
            global::DeviceHub.App.UserControls.ConsentMissingControl that = (global::DeviceHub.App.UserControls.ConsentMissingControl)instance;
            return that.ButtonText;
        }
        private void set_183_ConsentMissingControl_ButtonText(object instance, object Value) {
            global::DeviceHub.App.UserControls.ConsentMissingControl that = (global::DeviceHub.App.UserControls.ConsentMissingControl)instance;
            that.ButtonText = (string)Value;
        }
    private object get_184_ConsentMissingControl_Text(object instance) {
            global::DeviceHub.App.UserControls.ConsentMissingControl that = (global::DeviceHub.App.UserControls.ConsentMissingControl)instance;
            return that.Text;
        }
        private void set_184_ConsentMissingControl_Text(object instance, object Value) {
            global::DeviceHub.App.UserControls.ConsentMissingControl that = (global::DeviceHub.App.UserControls.ConsentMissingControl)instance;
            that.Text = (string)Value;
        }
    private object get_185_ConsentMissingControl_ControlMargin(object instance) {
            global::DeviceHub.App.UserControls.ConsentMissingControl that = (global::DeviceHub.App.UserControls.ConsentMissingControl)instance;
            return that.ControlMargin;
        }
        private void set_185_ConsentMissingControl_ControlMargin(object instance, object Value) {
            global::DeviceHub.App.UserControls.ConsentMissingControl that = (global::DeviceHub.App.UserControls.ConsentMissingControl)instance;
            that.ControlMargin = (global::Windows.UI.Xaml.Thickness)Value;
        }
    private object get_186_ConsentMissingControl_ControlHeight(object instance) {
            global::DeviceHub.App.UserControls.ConsentMissingControl that = (global::DeviceHub.App.UserControls.ConsentMissingControl)instance;
            return that.ControlHeight;
        }
        private void set_186_ConsentMissingControl_ControlHeight(object instance, object Value) {
            global::DeviceHub.App.UserControls.ConsentMissingControl that = (global::DeviceHub.App.UserControls.ConsentMissingControl)instance;
            that.ControlHeight = (double)Value;
        }
    private object get_187_TagSettingsBar_TreasureTagDevice(object instance) {
            global::DeviceHub.App.TreasureTag.UserControls.TagSettingsBar that = (global::DeviceHub.App.TreasureTag.UserControls.TagSettingsBar)instance;
            return that.TreasureTagDevice;
        }
        private void set_187_TagSettingsBar_TreasureTagDevice(object instance, object Value) {
            global::DeviceHub.App.TreasureTag.UserControls.TagSettingsBar that = (global::DeviceHub.App.TreasureTag.UserControls.TagSettingsBar)instance;
            that.TreasureTagDevice = (global::Common.TreasureTag.TreasureTagDevice)Value;
        }
    private object get_188_PlayControl_IsEnabled(object instance) {
            global::DeviceHub.App.UserControls.PlayControl that = (global::DeviceHub.App.UserControls.PlayControl)instance;
            return that.IsEnabled;
        }
        private void set_188_PlayControl_IsEnabled(object instance, object Value) {
            global::DeviceHub.App.UserControls.PlayControl that = (global::DeviceHub.App.UserControls.PlayControl)instance;
            that.IsEnabled = (bool)Value;
        }
    private object get_189_PlayControl_PlayingStartedAction(object instance) {
            global::DeviceHub.App.UserControls.PlayControl that = (global::DeviceHub.App.UserControls.PlayControl)instance;
            return that.PlayingStartedAction;
        }
        private void set_189_PlayControl_PlayingStartedAction(object instance, object Value) {
            global::DeviceHub.App.UserControls.PlayControl that = (global::DeviceHub.App.UserControls.PlayControl)instance;
            that.PlayingStartedAction = (global::System.Action)Value;
        }
    private object get_190_PlayControl_PlayingCompletedAction(object instance) {
            global::DeviceHub.App.UserControls.PlayControl that = (global::DeviceHub.App.UserControls.PlayControl)instance;
            return that.PlayingCompletedAction;
        }
        private void set_190_PlayControl_PlayingCompletedAction(object instance, object Value) {
            global::DeviceHub.App.UserControls.PlayControl that = (global::DeviceHub.App.UserControls.PlayControl)instance;
            that.PlayingCompletedAction = (global::System.Action)Value;
        }
    private object get_191_PlayControl_BackgroundColor(object instance) {
            global::DeviceHub.App.UserControls.PlayControl that = (global::DeviceHub.App.UserControls.PlayControl)instance;
            return that.BackgroundColor;
        }
    private object get_192_PlayControl_CommandText(object instance) {
            global::DeviceHub.App.UserControls.PlayControl that = (global::DeviceHub.App.UserControls.PlayControl)instance;
            return that.CommandText;
        }
    private object get_193_PlayControl_AccessoryId(object instance) {
            global::DeviceHub.App.UserControls.PlayControl that = (global::DeviceHub.App.UserControls.PlayControl)instance;
            return that.AccessoryId;
        }
        private void set_193_PlayControl_AccessoryId(object instance, object Value) {
            global::DeviceHub.App.UserControls.PlayControl that = (global::DeviceHub.App.UserControls.PlayControl)instance;
            that.AccessoryId = (global::Common.AccessoryId)Value;
        }
    private object get_194_TagMainBar_Settings(object instance) {
            global::DeviceHub.App.TreasureTag.UserControls.TagMainBar that = (global::DeviceHub.App.TreasureTag.UserControls.TagMainBar)instance;
            return that.Settings;
        }
        private void set_194_TagMainBar_Settings(object instance, object Value) {
            global::DeviceHub.App.TreasureTag.UserControls.TagMainBar that = (global::DeviceHub.App.TreasureTag.UserControls.TagMainBar)instance;
            that.Settings = (global::Common.TreasureTag.IDeviceSettings)Value;
        }
    private object get_195_TreasureTagPage_ViewModel(object instance) {
            global::DeviceHub.App.TreasureTag.Pages.TreasureTagPage that = (global::DeviceHub.App.TreasureTag.Pages.TreasureTagPage)instance;
            return that.ViewModel;
        }
        private void set_195_TreasureTagPage_ViewModel(object instance, object Value) {
            global::DeviceHub.App.TreasureTag.Pages.TreasureTagPage that = (global::DeviceHub.App.TreasureTag.Pages.TreasureTagPage)instance;
            that.ViewModel = (global::DeviceHub.App.TreasureTag.ViewModels.TreasureTagPageViewModel)Value;
        }
    private object get_196_TreasureTagPage_NavigationHelper(object instance) {
            global::DeviceHub.App.TreasureTag.Pages.TreasureTagPage that = (global::DeviceHub.App.TreasureTag.Pages.TreasureTagPage)instance;
            return that.NavigationHelper;
        }
    private object get_197_TTFirmwareUpdatePage_TreasureTagDevice(object instance) {
            global::DeviceHub.App.TreasureTag.Pages.TTFirmwareUpdatePage that = (global::DeviceHub.App.TreasureTag.Pages.TTFirmwareUpdatePage)instance;
            return that.TreasureTagDevice;
        }
        private void set_197_TTFirmwareUpdatePage_TreasureTagDevice(object instance, object Value) {
            global::DeviceHub.App.TreasureTag.Pages.TTFirmwareUpdatePage that = (global::DeviceHub.App.TreasureTag.Pages.TTFirmwareUpdatePage)instance;
            that.TreasureTagDevice = (global::Common.TreasureTag.TreasureTagDevice)Value;
        }
    private object get_198_TTFirmwareUpdatePage_NavigationHelper(object instance) {
            global::DeviceHub.App.TreasureTag.Pages.TTFirmwareUpdatePage that = (global::DeviceHub.App.TreasureTag.Pages.TTFirmwareUpdatePage)instance;
            return that.NavigationHelper;
        }
    private object get_199_TTFirmwareUpdatePage_DefaultViewModel(object instance) {
            global::DeviceHub.App.TreasureTag.Pages.TTFirmwareUpdatePage that = (global::DeviceHub.App.TreasureTag.Pages.TTFirmwareUpdatePage)instance;
            return that.DefaultViewModel;
        }
    private object get_200_ValueCardSelectorControl_SelectedType(object instance) {
            global::DeviceHub.App.UserControls.ValueCards.ValueCardSelectorControl that = (global::DeviceHub.App.UserControls.ValueCards.ValueCardSelectorControl)instance;
            return that.SelectedType;
        }
        private void set_200_ValueCardSelectorControl_SelectedType(object instance, object Value) {
            global::DeviceHub.App.UserControls.ValueCards.ValueCardSelectorControl that = (global::DeviceHub.App.UserControls.ValueCards.ValueCardSelectorControl)instance;
            that.SelectedType = (global::Common.Models.ValueCardType)Value;
        }
    private object get_201_ValueCardSelectorControl_ResultType(object instance) {
            global::DeviceHub.App.UserControls.ValueCards.ValueCardSelectorControl that = (global::DeviceHub.App.UserControls.ValueCards.ValueCardSelectorControl)instance;
            return that.ResultType;
        }
        private void set_201_ValueCardSelectorControl_ResultType(object instance, object Value) {
            global::DeviceHub.App.UserControls.ValueCards.ValueCardSelectorControl that = (global::DeviceHub.App.UserControls.ValueCards.ValueCardSelectorControl)instance;
            that.ResultType = (global::Common.Models.ValueCardType)Value;
        }
    private object get_202_ValueCardSelectorControl_SupportedValueCards(object instance) {
            global::DeviceHub.App.UserControls.ValueCards.ValueCardSelectorControl that = (global::DeviceHub.App.UserControls.ValueCards.ValueCardSelectorControl)instance;
            return that.SupportedValueCards;
        }
        private void set_202_ValueCardSelectorControl_SupportedValueCards(object instance, object Value) {
            global::DeviceHub.App.UserControls.ValueCards.ValueCardSelectorControl that = (global::DeviceHub.App.UserControls.ValueCards.ValueCardSelectorControl)instance;
            that.SupportedValueCards = (global::System.Collections.Generic.IList<global::Common.Models.ValueCardType>)Value;
        }
    private object get_203_ValueCardSelectorControl_ValueCards(object instance) {
            global::DeviceHub.App.UserControls.ValueCards.ValueCardSelectorControl that = (global::DeviceHub.App.UserControls.ValueCards.ValueCardSelectorControl)instance;
            return that.ValueCards;
        }
        private void set_203_ValueCardSelectorControl_ValueCards(object instance, object Value) {
            global::DeviceHub.App.UserControls.ValueCards.ValueCardSelectorControl that = (global::DeviceHub.App.UserControls.ValueCards.ValueCardSelectorControl)instance;
            that.ValueCards = (global::System.Collections.ObjectModel.ObservableCollection<global::DeviceHub.App.UserControls.ValueCards.ValueCardModel>)Value;
        }
    private object get_204_ValueCardModel_CardType(object instance) {
            global::DeviceHub.App.UserControls.ValueCards.ValueCardModel that = (global::DeviceHub.App.UserControls.ValueCards.ValueCardModel)instance;
            return that.CardType;
        }
        private void set_204_ValueCardModel_CardType(object instance, object Value) {
            global::DeviceHub.App.UserControls.ValueCards.ValueCardModel that = (global::DeviceHub.App.UserControls.ValueCards.ValueCardModel)instance;
            that.CardType = (global::Common.Models.ValueCardType)Value;
        }
    private object get_205_ValueCardModel_IsSelected(object instance) {
            global::DeviceHub.App.UserControls.ValueCards.ValueCardModel that = (global::DeviceHub.App.UserControls.ValueCards.ValueCardModel)instance;
            return that.IsSelected;
        }
        private void set_205_ValueCardModel_IsSelected(object instance, object Value) {
            global::DeviceHub.App.UserControls.ValueCards.ValueCardModel that = (global::DeviceHub.App.UserControls.ValueCards.ValueCardModel)instance;
            that.IsSelected = (bool)Value;
        }
    private object get_206_ValueCardModel_SelectedAction(object instance) {
            global::DeviceHub.App.UserControls.ValueCards.ValueCardModel that = (global::DeviceHub.App.UserControls.ValueCards.ValueCardModel)instance;
            return that.SelectedAction;
        }
        private void set_206_ValueCardModel_SelectedAction(object instance, object Value) {
            global::DeviceHub.App.UserControls.ValueCards.ValueCardModel that = (global::DeviceHub.App.UserControls.ValueCards.ValueCardModel)instance;
            that.SelectedAction = (global::System.Action)Value;
        }
    private object get_207_ValueCardModel_Mode(object instance) {
            global::DeviceHub.App.UserControls.ValueCards.ValueCardModel that = (global::DeviceHub.App.UserControls.ValueCards.ValueCardModel)instance;
            return that.Mode;
        }
        private void set_207_ValueCardModel_Mode(object instance, object Value) {
            global::DeviceHub.App.UserControls.ValueCards.ValueCardModel that = (global::DeviceHub.App.UserControls.ValueCards.ValueCardModel)instance;
            that.Mode = (global::DeviceHub.App.UserControls.ValueCards.CardMode)Value;
        }
    private object get_208_ValueCardSelectorPage_NavigationHelper(object instance) {
            global::DeviceHub.App.TreasureTag.Pages.ValueCardSelectorPage that = (global::DeviceHub.App.TreasureTag.Pages.ValueCardSelectorPage)instance;
            return that.NavigationHelper;
        }
    private object get_209_ValueCardSelectorPage_DefaultViewModel(object instance) {
            global::DeviceHub.App.TreasureTag.Pages.ValueCardSelectorPage that = (global::DeviceHub.App.TreasureTag.Pages.ValueCardSelectorPage)instance;
            return that.DefaultViewModel;
        }
    private object get_210_ConfigureReminderSelectionControl_IconData(object instance) {
            global::DeviceHub.App.TreasureTag.UserControls.ConfigureReminderSelectionControl that = (global::DeviceHub.App.TreasureTag.UserControls.ConfigureReminderSelectionControl)instance;
            return that.IconData;
        }
    private object get_211_ConfigureReminderSelectionControl_TagDevice(object instance) {
            global::DeviceHub.App.TreasureTag.UserControls.ConfigureReminderSelectionControl that = (global::DeviceHub.App.TreasureTag.UserControls.ConfigureReminderSelectionControl)instance;
            return that.TagDevice;
        }
        private void set_211_ConfigureReminderSelectionControl_TagDevice(object instance, object Value) {
            global::DeviceHub.App.TreasureTag.UserControls.ConfigureReminderSelectionControl that = (global::DeviceHub.App.TreasureTag.UserControls.ConfigureReminderSelectionControl)instance;
            that.TagDevice = (global::Common.TreasureTag.TreasureTagDevice)Value;
        }
    private object get_212_AccessoryNameControl_BluetoothAddress(object instance) {
            global::DeviceHub.App.UserControls.AccessoryNameControl that = (global::DeviceHub.App.UserControls.AccessoryNameControl)instance;
            return that.BluetoothAddress;
        }
        private void set_212_AccessoryNameControl_BluetoothAddress(object instance, object Value) {
            global::DeviceHub.App.UserControls.AccessoryNameControl that = (global::DeviceHub.App.UserControls.AccessoryNameControl)instance;
            that.BluetoothAddress = (ulong)Value;
        }
    private object get_213_CircularProgressBar_Radius(object instance) {
            global::DeviceHub.App.UserControls.CircularProgressBar that = (global::DeviceHub.App.UserControls.CircularProgressBar)instance;
            return that.Radius;
        }
        private void set_213_CircularProgressBar_Radius(object instance, object Value) {
            global::DeviceHub.App.UserControls.CircularProgressBar that = (global::DeviceHub.App.UserControls.CircularProgressBar)instance;
            that.Radius = (int)Value;
        }
    private object get_214_CircularProgressBar_SegmentColor(object instance) {
            global::DeviceHub.App.UserControls.CircularProgressBar that = (global::DeviceHub.App.UserControls.CircularProgressBar)instance;
            return that.SegmentColor;
        }
        private void set_214_CircularProgressBar_SegmentColor(object instance, object Value) {
            global::DeviceHub.App.UserControls.CircularProgressBar that = (global::DeviceHub.App.UserControls.CircularProgressBar)instance;
            that.SegmentColor = (global::Windows.UI.Xaml.Media.Brush)Value;
        }
    private object get_215_CircularProgressBar_StrokeThickness(object instance) {
            global::DeviceHub.App.UserControls.CircularProgressBar that = (global::DeviceHub.App.UserControls.CircularProgressBar)instance;
            return that.StrokeThickness;
        }
        private void set_215_CircularProgressBar_StrokeThickness(object instance, object Value) {
            global::DeviceHub.App.UserControls.CircularProgressBar that = (global::DeviceHub.App.UserControls.CircularProgressBar)instance;
            that.StrokeThickness = (int)Value;
        }
    private object get_216_CircularProgressBar_Percentage(object instance) {
            global::DeviceHub.App.UserControls.CircularProgressBar that = (global::DeviceHub.App.UserControls.CircularProgressBar)instance;
            return that.Percentage;
        }
        private void set_216_CircularProgressBar_Percentage(object instance, object Value) {
            global::DeviceHub.App.UserControls.CircularProgressBar that = (global::DeviceHub.App.UserControls.CircularProgressBar)instance;
            that.Percentage = (double)Value;
        }
    private object get_217_CircularProgressBar_Angle(object instance) {
            global::DeviceHub.App.UserControls.CircularProgressBar that = (global::DeviceHub.App.UserControls.CircularProgressBar)instance;
            return that.Angle;
        }
        private void set_217_CircularProgressBar_Angle(object instance, object Value) {
            global::DeviceHub.App.UserControls.CircularProgressBar that = (global::DeviceHub.App.UserControls.CircularProgressBar)instance;
            that.Angle = (double)Value;
        }
    private object get_218_LastSeenControl_LastSeenInformation(object instance) {
            global::DeviceHub.App.UserControls.LastSeenControl that = (global::DeviceHub.App.UserControls.LastSeenControl)instance;
            return that.LastSeenInformation;
        }
        private void set_218_LastSeenControl_LastSeenInformation(object instance, object Value) {
            global::DeviceHub.App.UserControls.LastSeenControl that = (global::DeviceHub.App.UserControls.LastSeenControl)instance;
            that.LastSeenInformation = (global::Common.Models.LastSeenInformation)Value;
        }
    private object get_219_LastSeenControl_AccessoryName(object instance) {
            global::DeviceHub.App.UserControls.LastSeenControl that = (global::DeviceHub.App.UserControls.LastSeenControl)instance;
            return that.AccessoryName;
        }
        private void set_219_LastSeenControl_AccessoryName(object instance, object Value) {
            global::DeviceHub.App.UserControls.LastSeenControl that = (global::DeviceHub.App.UserControls.LastSeenControl)instance;
            that.AccessoryName = (string)Value;
        }
    private object get_220_LastSeenControl_NearText(object instance) {
            global::DeviceHub.App.UserControls.LastSeenControl that = (global::DeviceHub.App.UserControls.LastSeenControl)instance;
            return that.NearText;
        }
        private void set_220_LastSeenControl_NearText(object instance, object Value) {
            global::DeviceHub.App.UserControls.LastSeenControl that = (global::DeviceHub.App.UserControls.LastSeenControl)instance;
            that.NearText = (string)Value;
        }
    private object get_221_Find_FindButtonClickedAction(object instance) {
            global::DeviceHub.App.UserControls.ValueCards.Find that = (global::DeviceHub.App.UserControls.ValueCards.Find)instance;
            return that.FindButtonClickedAction;
        }
        private void set_221_Find_FindButtonClickedAction(object instance, object Value) {
            global::DeviceHub.App.UserControls.ValueCards.Find that = (global::DeviceHub.App.UserControls.ValueCards.Find)instance;
            that.FindButtonClickedAction = (global::System.Action)Value;
        }
    private object get_222_Find_CompletedAction(object instance) {
            global::DeviceHub.App.UserControls.ValueCards.Find that = (global::DeviceHub.App.UserControls.ValueCards.Find)instance;
            return that.CompletedAction;
        }
        private void set_222_Find_CompletedAction(object instance, object Value) {
            global::DeviceHub.App.UserControls.ValueCards.Find that = (global::DeviceHub.App.UserControls.ValueCards.Find)instance;
            that.CompletedAction = (global::System.Action)Value;
        }
    private object get_223_Find_ButtonIcon(object instance) {
            global::DeviceHub.App.UserControls.ValueCards.Find that = (global::DeviceHub.App.UserControls.ValueCards.Find)instance;
            return that.ButtonIcon;
        }
    private object get_224_Find_CommandText(object instance) {
            global::DeviceHub.App.UserControls.ValueCards.Find that = (global::DeviceHub.App.UserControls.ValueCards.Find)instance;
            return that.CommandText;
        }
    private object get_225_Find_HeaderText(object instance) {
            global::DeviceHub.App.UserControls.ValueCards.Find that = (global::DeviceHub.App.UserControls.ValueCards.Find)instance;
            return that.HeaderText;
        }
    private object get_226_Ifttt_FindButtonClickedAction(object instance) {
            global::DeviceHub.App.UserControls.ValueCards.Ifttt that = (global::DeviceHub.App.UserControls.ValueCards.Ifttt)instance;
            return that.FindButtonClickedAction;
        }
        private void set_226_Ifttt_FindButtonClickedAction(object instance, object Value) {
            global::DeviceHub.App.UserControls.ValueCards.Ifttt that = (global::DeviceHub.App.UserControls.ValueCards.Ifttt)instance;
            that.FindButtonClickedAction = (global::System.Action)Value;
        }
    private object get_227_StayInTouchMain_Mode(object instance) {
            global::DeviceHub.App.UserControls.ValueCards.StayInTouchMain that = (global::DeviceHub.App.UserControls.ValueCards.StayInTouchMain)instance;
            return that.Mode;
        }
        private void set_227_StayInTouchMain_Mode(object instance, object Value) {
            global::DeviceHub.App.UserControls.ValueCards.StayInTouchMain that = (global::DeviceHub.App.UserControls.ValueCards.StayInTouchMain)instance;
            that.Mode = (global::DeviceHub.App.UserControls.ValueCards.CardMode)Value;
        }
    private object get_228_StayInTouchMain_RightButtonText(object instance) {
            global::DeviceHub.App.UserControls.ValueCards.StayInTouchMain that = (global::DeviceHub.App.UserControls.ValueCards.StayInTouchMain)instance;
            return that.RightButtonText;
        }
        private void set_228_StayInTouchMain_RightButtonText(object instance, object Value) {
            global::DeviceHub.App.UserControls.ValueCards.StayInTouchMain that = (global::DeviceHub.App.UserControls.ValueCards.StayInTouchMain)instance;
            that.RightButtonText = (string)Value;
        }
    private object get_229_ValueCard_ActionButtonProperty(object instance) {
            global::DeviceHub.App.UserControls.ValueCards.ValueCard that = (global::DeviceHub.App.UserControls.ValueCards.ValueCard)instance;
            return that.ActionButtonProperty;
        }
        private void set_229_ValueCard_ActionButtonProperty(object instance, object Value) {
            global::DeviceHub.App.UserControls.ValueCards.ValueCard that = (global::DeviceHub.App.UserControls.ValueCards.ValueCard)instance;
            that.ActionButtonProperty = (global::System.Action)Value;
        }
    private object get_230_ValueCard_Completed(object instance) {
            global::DeviceHub.App.UserControls.ValueCards.ValueCard that = (global::DeviceHub.App.UserControls.ValueCards.ValueCard)instance;
            return that.Completed;
        }
        private void set_230_ValueCard_Completed(object instance, object Value) {
            global::DeviceHub.App.UserControls.ValueCards.ValueCard that = (global::DeviceHub.App.UserControls.ValueCards.ValueCard)instance;
            that.Completed = (global::System.Action)Value;
        }
    private object get_231_ValueCard_ButtonVisibility(object instance) {
            global::DeviceHub.App.UserControls.ValueCards.ValueCard that = (global::DeviceHub.App.UserControls.ValueCards.ValueCard)instance;
            return that.ButtonVisibility;
        }
        private void set_231_ValueCard_ButtonVisibility(object instance, object Value) {
            global::DeviceHub.App.UserControls.ValueCards.ValueCard that = (global::DeviceHub.App.UserControls.ValueCards.ValueCard)instance;
            that.ButtonVisibility = (global::Windows.UI.Xaml.Visibility)Value;
        }
    private object get_232_ValueCard_ActionButtonClickedAction(object instance) {
            global::DeviceHub.App.UserControls.ValueCards.ValueCard that = (global::DeviceHub.App.UserControls.ValueCards.ValueCard)instance;
            return that.ActionButtonClickedAction;
        }
        private void set_232_ValueCard_ActionButtonClickedAction(object instance, object Value) {
            global::DeviceHub.App.UserControls.ValueCards.ValueCard that = (global::DeviceHub.App.UserControls.ValueCards.ValueCard)instance;
            that.ActionButtonClickedAction = (global::System.Action)Value;
        }
    private object get_233_ValueCard_CompletedAction(object instance) {
            global::DeviceHub.App.UserControls.ValueCards.ValueCard that = (global::DeviceHub.App.UserControls.ValueCards.ValueCard)instance;
            return that.CompletedAction;
        }
        private void set_233_ValueCard_CompletedAction(object instance, object Value) {
            global::DeviceHub.App.UserControls.ValueCards.ValueCard that = (global::DeviceHub.App.UserControls.ValueCards.ValueCard)instance;
            that.CompletedAction = (global::System.Action)Value;
        }
    private object get_234_ValueCard_RightButtonClickedAction(object instance) {
            global::DeviceHub.App.UserControls.ValueCards.ValueCard that = (global::DeviceHub.App.UserControls.ValueCards.ValueCard)instance;
            return that.RightButtonClickedAction;
        }
        private void set_234_ValueCard_RightButtonClickedAction(object instance, object Value) {
            global::DeviceHub.App.UserControls.ValueCards.ValueCard that = (global::DeviceHub.App.UserControls.ValueCards.ValueCard)instance;
            that.RightButtonClickedAction = (global::System.Action)Value;
        }
    private object get_235_ValueCard_ValueCardTypeProperty(object instance) {
            global::DeviceHub.App.UserControls.ValueCards.ValueCard that = (global::DeviceHub.App.UserControls.ValueCards.ValueCard)instance;
            return that.ValueCardTypeProperty;
        }
        private void set_235_ValueCard_ValueCardTypeProperty(object instance, object Value) {
            global::DeviceHub.App.UserControls.ValueCards.ValueCard that = (global::DeviceHub.App.UserControls.ValueCards.ValueCard)instance;
            that.ValueCardTypeProperty = (global::Common.Models.ValueCardType)Value;
        }
    private object get_236_ValueCard_Mode(object instance) {
            global::DeviceHub.App.UserControls.ValueCards.ValueCard that = (global::DeviceHub.App.UserControls.ValueCards.ValueCard)instance;
            return that.Mode;
        }
        private void set_236_ValueCard_Mode(object instance, object Value) {
            global::DeviceHub.App.UserControls.ValueCards.ValueCard that = (global::DeviceHub.App.UserControls.ValueCards.ValueCard)instance;
            that.Mode = (global::DeviceHub.App.UserControls.ValueCards.CardMode)Value;
        }
    }
}
