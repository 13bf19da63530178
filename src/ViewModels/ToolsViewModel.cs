using CommunityToolkit.Mvvm.ComponentModel;

namespace XboxDownload.ViewModels;

public partial class ToolsViewModel : ObservableObject
{
}
