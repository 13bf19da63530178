/*
 * Hosts a price comparison dialog whose view model, built from a StoreViewModel, can ask the view
 * to focus the currency box with its text selected.
 */
using System;
using Avalonia.Controls;
using Avalonia.Threading;
using XboxDownload.ViewModels;
using XboxDownload.ViewModels.Dialog;

namespace XboxDownload.Views.Dialog;

public partial class PriceComparisonDialog : Window
{
    public PriceComparisonDialog()
    {
        InitializeComponent();
        // Attached in the parameterless constructor, which the other constructor chains to first,
        // so the DataContext assignment there already raises this handler.
        DataContextChanged += OnDataContextChanged;
    }
    
    public PriceComparisonDialog(StoreViewModel storeViewModel) : this()
    {
        var viewModel = new PriceComparisonDialogViewModel(storeViewModel);
        DataContext = viewModel;
    }
    
    private void OnDataContextChanged(object? sender, EventArgs e)
    {
        if (DataContext is PriceComparisonDialogViewModel viewModel)
        {
            viewModel.RequestFocus += () =>
            {
                // Posting queues the focus and selection on the UI thread instead of running them
                // inside the event call.
                Dispatcher.UIThread.Post(() =>
                {
                    CurrencyTextBox.Focus();
                    CurrencyTextBox.SelectAll();
                });
            };
        }
    }
}
