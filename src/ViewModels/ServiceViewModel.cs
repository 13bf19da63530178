using CommunityToolkit.Mvvm.ComponentModel;

namespace XboxDownload.ViewModels;

public partial class ServiceViewModel : ObservableObject
{
}
