/*
 * Turns a contact from one of three sources into name fields plus two label-to-value dictionaries,
 * one for email addresses and one for phone numbers. The sources are an Outlook AddressEntry, an
 * Outlook ContactItem, or any other object, which is expected to be a string dictionary from the
 * phone book service. The constructor picks the loader by the argument's runtime type and sets
 * Type. It then drops the source reference, turns null names into empty strings and removes
 * entries whose value is null. hasData and Contains work only on these cleaned fields.
 */
using Microsoft.Office.Interop.Outlook;
using System;
using System.Collections.Generic;
using System.Linq;

namespace frsip_plugin_for_2016
{
    public class ContactData
    {
        public String FirstName;
        public String LastName;
        public String FullName;
        /// <summary>
        /// Keyed by the source's label, such as "smtp", "email" or a property name from
        /// ThisAddIn.emails. Values may be null until the constructor filters them out.
        /// </summary>
        public Dictionary<String, String> Emails;
        public Dictionary<String, String> Numbers;
        /// <summary>
        /// Read only while the constructor runs; it is set to null before the constructor returns.
        /// </summary>
        public object _original;
        public ContactType Type;

        /// <summary>
        /// Prefers the ContactItem linked to the entry and reuses LoadContactItem for it. Otherwise
        /// it falls back to the Exchange user's fields. If neither exists, names stay empty and
        /// both dictionaries stay empty, so hasData returns false for the entry.
        /// </summary>
        private void LoadAddressEntry()
        {
            AddressEntry addre = (AddressEntry)_original;
            ContactItem contact = addre.GetContact();
            if (contact != null)
            {
                Type = ContactType.AddressListContact;
                LoadContactItem(contact);
            }
            else
            {
                ExchangeUser user = addre.GetExchangeUser();
                if (user != null)
                {
                    Type = ContactType.AddressListExUser;
                    FirstName = user.FirstName;
                    LastName = user.LastName;
                    // Built from the parts. If both parts are null, the concatenation gives " "
                    // rather than null, so the later null check does not reset it.
                    FullName = user.FirstName + " " + user.LastName;
                    Emails.Add("smtp", user.PrimarySmtpAddress);
                    Numbers.Add("BusinessTelephoneNumber", user.BusinessTelephoneNumber);
                }
                else
                {
                    addre.GetExchangeDistributionList();
                }
            }

        }

        /// <summary>
        /// Reads every property named in ThisAddIn.phoneNumberNames and ThisAddIn.emails and keys
        /// each value by its property name. Empty strings are skipped, so only filled-in fields
        /// reach the dictionaries.
        /// </summary>
        private void LoadContactItem(ContactItem contact)
        {
            if (contact != null)
            {
                FirstName = contact.FirstName;
                LastName = contact.LastName;
                FullName = contact.FullName;
                for (int i = 0; i < ThisAddIn.phoneNumberNames.Length; i++)
                {
                    // A reflection property get by name lets one loop cover every configured
                    // property without a switch over ContactItem members.
                    String number = contact.GetType().InvokeMember(
                        ThisAddIn.phoneNumberNames[i],
                        System.Reflection.BindingFlags.GetProperty,
                        null,
                        contact,
                        null,
                        System.Globalization.CultureInfo.CurrentCulture).ToString();
                    if (number != "")
                    {
                        Numbers.Add(ThisAddIn.phoneNumberNames[i], number);
                    }
                }

                for (int i = 0; i < ThisAddIn.emails.Length; i++)
                {
                    String email = contact.GetType().InvokeMember(
                        ThisAddIn.emails[i],
                        System.Reflection.BindingFlags.GetProperty,
                        null,
                        contact,
                        null,
                        System.Globalization.CultureInfo.CurrentCulture).ToString();
                    if (email != "")
                    {
                        Emails.Add(ThisAddIn.emails[i], email);
                    }
                }
            }
        }

        /// <summary>
        /// Expects the keys firstname, lastname, email, phone_number, mobile_number, sms_number and
        /// other_number. The dictionary indexer throws KeyNotFoundException for any key that is
        /// absent. Values may be JSON nulls, which the constructor later strips.
        /// </summary>
        private void LoadFrsipContact()
        {
            if (_original is Dictionary<string, string>)
            {
                Dictionary<string, string> contact = (Dictionary<string, string>)_original;
                FirstName = contact["firstname"];
                LastName = contact["lastname"];
                FullName = FirstName + " " + LastName;
                Emails.Add("email", contact["email"]);
                Numbers.Add("phone number", contact["phone_number"]);
                Numbers.Add("mobile number", contact["mobile_number"]);
                Numbers.Add("sms number", contact["sms_number"]);
                Numbers.Add("other number", contact["other_number"]);
            }
        }

        /// <summary>
        /// Passes null when the source is not a ContactItem, and the overload ignores null.
        /// </summary>
        private void LoadContactItem()
        {
            ContactItem contact = null;
            if (_original is ContactItem)
            {
                contact = (ContactItem)_original;
            }
            LoadContactItem(contact);
        }

        public ContactData(object original)
        {
            _original = original;
            Numbers = new Dictionary<String, String>();
            Emails = new Dictionary<String, String>();
            // Names start empty so that a loader which sets nothing still leaves non-null strings.
            FirstName = LastName = FullName = "";

            if (original is AddressEntry)
            {
                LoadAddressEntry();
            }
            else if (original is ContactItem)
            {
                Type = ContactType.LocalContact;
                LoadContactItem();
            }
            else
            {
                Type = ContactType.FrsipPhoneBook;
                LoadFrsipContact();
            }
            // Clears the source reference so the instance keeps no link to the object it was built
            // from.
            _original = null;
            if (FirstName == null) FirstName = "";
            if (LastName == null) LastName = "";
            if (FullName == null) FullName = "";

            // The dictionaries are rebuilt rather than edited because entries cannot be removed
            // while a dictionary is being enumerated. Dropping null values is what lets Contains
            // call ToLower on every value without a check.
            Dictionary<String, String> tmpEmails = new Dictionary<string, string>();
            foreach (KeyValuePair<string, string> item in Emails)
            {
                if (item.Value != null) tmpEmails.Add(item.Key, item.Value);
            }
            Dictionary<String, String> tmpNumbers = new Dictionary<string, string>();
            foreach (KeyValuePair<string, string> item in Numbers)
            {
                if (item.Value != null) tmpNumbers.Add(item.Key, item.Value);
            }
            Emails = tmpEmails;
            Numbers = tmpNumbers;
        }

        public Boolean hasData()
        {
            if (Emails.Count == 0 && Numbers.Count == 0) {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Case-insensitive substring match over the three names and every email and number value.
        /// For example, the key "SMI" matches the last name "Smith". The key itself must not be
        /// null.
        /// </summary>
        public Boolean Contains(String key)
        {
            if (FirstName.ToLower().Contains(key.ToLower())) { return true; }
            if (LastName.ToLower().Contains(key.ToLower())) { return true; }
            if (FullName.ToLower().Contains(key.ToLower())) { return true; }
            foreach (KeyValuePair<String, String> item in Numbers)
            {
                if (item.Value.ToLower().Contains(key.ToLower())) return true;
            }
            foreach (KeyValuePair<String, String> item in Emails)
            {
                if (item.Value.ToLower().Contains(key.ToLower())) return true;
            }
            return false;
        }

    }
}
