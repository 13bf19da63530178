/*
 * Code-behind for a dialog that resolves domain names. The constructor builds the view model with
 * a close callback and adds a tunnel-routed double-click handler to the result grid, which applies
 * the selected row through the view model's set-IP command. When the view model raises
 * RequestFocus, the named Host or Ip text box is focused with its text selected. Pressing Enter in
 * the host box starts a query.
 */
using Avalonia.Controls;
using Avalonia.Input;
using Avalonia.Interactivity;
using System;
using System.Collections.Generic;
using XboxDownload.ViewModels;
using XboxDownload.ViewModels.Dialog;

namespace XboxDownload.Views.Dialog;

public partial class ResolveDomainDialog : Window
{
    private readonly Dictionary<string, TextBox> _focusMap;

    /// <summary>
    /// With this constructor alone the focus map stays empty, so every focus request is ignored.
    /// </summary>
    public ResolveDomainDialog()
    {
        InitializeComponent();
        _focusMap = new Dictionary<string, TextBox>();
    }

    public ResolveDomainDialog(ServiceViewModel serviceViewModel, HostViewModel hostViewModel) : this()
    {
        // Subscribed before DataContext is assigned below, so the handler runs for this view model
        // and hooks its RequestFocus event.
        DataContextChanged += OnDataContextChanged;

        var viewModel = new ResolveDomainDialogViewModel(serviceViewModel, hostViewModel)
        {
            CloseDialog = () => Close()
        };
        // Tunnel routing lets the grid see the press before its child cells handle it.
        ResolveHostDataGrid.AddHandler(
            PointerPressedEvent,
            OnPointerPressed,
            RoutingStrategies.Tunnel);
        _focusMap = new Dictionary<string, TextBox>
        {
            ["Host"] = Host,
            ["Ip"] = Ip
        };
        DataContext = viewModel;
    }


    private void OnPointerPressed(object? sender, PointerPressedEventArgs e)
    {
        try
        {
            // Only double-clicks act; single clicks are left to normal row selection.
            if (e.ClickCount != 2) return;
            if (DataContext is ResolveDomainDialogViewModel viewModel && viewModel.SelectedItem is not null)
                viewModel.SetIpForHostCommand.Execute(viewModel.SelectedItem);
        }
        catch (Exception ex)
        {
            Console.WriteLine($"SetIpForHost failed: {ex}");
        }
    }

    private void OnDataContextChanged(object? sender, EventArgs e)
    {
        if (DataContext is ResolveDomainDialogViewModel viewModel)
        {
            viewModel.RequestFocus += targetName =>
            {
                // Posting queues the focus change on the UI thread, whichever thread raised the
                // request.
                Avalonia.Threading.Dispatcher.UIThread.Post(() =>
                {
                    if (!_focusMap.TryGetValue(targetName, out var textBox)) return;
                    textBox.Focus();
                    textBox.SelectAll();
                });
            };
        }
    }

    private async void Host_KeyDown(object? sender, KeyEventArgs e)
    {
        try
        {
            if (e.Key is not (Key.Enter or Key.Return)) return;
            if (DataContext is not ResolveDomainDialogViewModel viewModel) return;
            // Marked handled before awaiting, so the key press goes no further.
            e.Handled = true;
            await viewModel.QueryAsync();
        }
        catch (Exception ex)
        {
            Console.WriteLine($"QueryAsync failed: {ex}");
        }
    }
}
