/*
 * Exposes the current products owner's install permission, company, contact, customer license and
 * whether the parent license equals the company as bindable properties. These change only through
 * ProductsOwnerChanged messages on the default weak-reference messenger, so they keep their
 * defaults (false or null) until the first message arrives.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Messaging;
using ZENLELIX.Assistant.Messaging.Messages;
using System.Windows;
using System;
using System.Windows.Automation.Text;
using ZENLELIX.Assistant.Entities;

namespace ZENLELIX.Assistant.UI.Services;

internal class UserInfoObservableService : ObservableObject, IUserInfoObservableService
{
    public bool CanInstall
    {
        get => _canInstall;
        // Private setters leave the message handler as the only writer, and SetProperty raises
        // PropertyChanged only when the value actually changes.
        private set => SetProperty(ref _canInstall, value);
    }

    public string CompanyName
    {
        get => _companyName;
        private set => SetProperty(ref _companyName, value);
    }

    public string CustomerLicense
    {
        get => _customerLicense;
        private set => SetProperty(ref _customerLicense, value);
    }

    public string ContactName
    {
        get => _contactName;
        private set => SetProperty(ref _contactName, value);
    }

    public bool IsParentLicenseMatchCompany
    {
        get => _isParentLicenseMatchCompany;
        private set => SetProperty(ref _isParentLicenseMatchCompany, value);
    }

    public UserInfoObservableService()
    {
        WeakReferenceMessenger.Default.Register<ProductsOwnerChanged>(this, (recipient, message) =>
        {
            // Messages can arrive on any thread. Invoke runs the updates synchronously on the UI
            // thread, so bound controls are notified there, and the sender waits until the updates
            // finish.
            Application.Current.Dispatcher.Invoke(() =>
            {
                CanInstall = message.ProductsOwner.Permissions.CanDownload;
                CompanyName = message.ProductsOwner.Company;
                ContactName = message.ProductsOwner.ContactName;
                CustomerLicense = message.ProductsOwner.LicenseCustomer;
                // Ordinal comparison is case-sensitive, so company "Abc" with parent "ABC" gives
                // false.
                IsParentLicenseMatchCompany = string.Equals(
                    message.ProductsOwner.Company, message.ProductsOwner.LicenseParent,
                    StringComparison.Ordinal);
            });
        });
    }

    private bool _canInstall;
    private string _companyName;
    private string _customerLicense;
    private string _contactName;
    private bool _isParentLicenseMatchCompany;
}
