namespace frsip_plugin_for_2016
{
    /// <summary>The source a ContactData was read from.</summary>
    public enum ContactType
    {
        AddressListContact,
        AddressListExUser,
        LocalContact,
        FrsipPhoneBook,
    }
}
