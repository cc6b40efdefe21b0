using System;
using System.Collections.Generic;
using System.Linq;
using Valmebex.MVVM;
using Valmebex.Utilities;

namespace Valmebex.Logger.DeltaSeries.UI
{
    /// <summary>
    /// Checks of what the user types into the panel: the Check methods answer, the Validate
    /// methods also add the error to the view model's property (each is true when valid). The
    /// allowEmpty arguments say whether the field may be left empty.
    /// </summary>
    public static class Validation
    {
        /// <summary>True when the text is no longer than the length (null counts as empty).</summary>
        public static bool CheckLength(string text, int maxLength)
        {
            return (text ?? string.Empty).Length <= maxLength;
        }

        /// <summary>True when every character can go in a 7-bit SMS; otherwise the ones that cannot, in order.</summary>
        public static bool CheckGSM7Bit(string text, out char[] invalidCharacters)
        {
            invalidCharacters = (text ?? string.Empty).Where(c => !GSMEncoding.IsCharacterValid(c)).ToArray();
            return invalidCharacters.Length == 0;
        }

        public static bool ValidateStringLength(ViewModelBase viewModel, string propertyName, string value, string fieldName, int maxLength, bool allowEmpty)
        {
            if (!allowEmpty && string.IsNullOrEmpty(value))
            {
                viewModel.AddError(propertyName, string.Format(Resources.String_ValidationError_Empty, fieldName), false);
                return false;
            }
            if (!CheckLength(value, maxLength))
            {
                viewModel.AddError(propertyName, string.Format(Resources.String_ValidationError_StringTooLong, fieldName, maxLength), false);
                return false;
            }
            return true;
        }

        public static bool ValidateGSM7Bit(ViewModelBase viewModel, string propertyName, string fieldName, string value)
        {
            char[] invalid;
            if (CheckGSM7Bit(value, out invalid))
                return true;
            SetInvalidCharacterError(viewModel, propertyName, invalid, fieldName);
            return false;
        }

        /// <summary>True when the value holds none of the characters.</summary>
        public static bool ValidateInvalidCharacters(ViewModelBase viewModel, string propertyName, string fieldName, string value, IEnumerable<char> invalidCharacters)
        {
            char[] found = (value ?? string.Empty).Where(c => invalidCharacters.Contains(c)).Distinct().ToArray();
            if (found.Length == 0)
                return true;
            SetInvalidCharacterError(viewModel, propertyName, found, fieldName);
            return false;
        }

        /// <summary>A phone number: digits, with a + in front for an international one.</summary>
        public static bool ValidatePhoneNumber(ViewModelBase viewModel, string propertyName, string value, int maxLength, bool allowEmpty)
        {
            if (!ValidateStringLength(viewModel, propertyName, value, Resources.String_LoggerInformation_PhoneNumber, maxLength, allowEmpty))
                return false;
            string digits = (value ?? string.Empty).StartsWith("+") ? value.Substring(1) : value ?? string.Empty;
            if (digits.All(char.IsDigit) && (digits.Length > 0 || string.IsNullOrEmpty(value)))
                return true;
            viewModel.AddError(propertyName, string.Format(Resources.String_ValidationError_InvalidPhoneNumber, value), false);
            return false;
        }

        /// <summary>An absolute address (an FTP server, a web script).</summary>
        public static bool ValidatetURL(ViewModelBase viewModel, string propertyName, string fieldName, string url, bool allowEmpty)
        {
            if (string.IsNullOrEmpty(url) && allowEmpty)
                return true;
            Uri uri;
            if (Uri.TryCreate(url, UriKind.Absolute, out uri) && uri.Host.Length > 0)
                return true;
            viewModel.AddError(propertyName, string.Format(Resources.String_ValidationError_InvalidURL, fieldName), false);
            return false;
        }

        public static void SetInvalidSelectionError(ViewModelBase viewModel, string propertyName, string fieldName)
        {
            viewModel.AddError(propertyName, string.Format(Resources.String_ValidationError_InvalidSelection, fieldName), false);
        }

        public static void SetInvalidCharacterError(ViewModelBase viewModel, string propertyName, IEnumerable<char> invalidCharacters, string fieldName)
        {
            viewModel.AddError(propertyName, string.Format(Resources.String_ValidationError_InvalidCharactersFound, fieldName, string.Join(", ", invalidCharacters.Select(c => c.ToString()).ToArray())), false);
        }
    }
}
