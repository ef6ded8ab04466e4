using System.Linq;

namespace ZennoRel.Abstractions
{
    public static class FormatPhoneNumber
    {
        /// <summary>
        /// Shows a North American number as "(801) 555-1234", or "+1 (801) 555-1234" with the
        /// country code; any other number is shown as given.
        /// </summary>
        public static string FormatToPhoneUILabel(string phoneNumber)
        {
            var number = phoneNumber.Trim();
            var digits = new string(number.Where(char.IsDigit).ToArray());

            if (digits.Length == 11 && digits[0] == '1')
            {
                return "+1 " + FormatTenDigits(digits.Substring(1));
            }

            // A 10-digit number written with another country code is not North American.
            if (digits.Length == 10 && !number.StartsWith("+"))
            {
                return FormatTenDigits(digits);
            }

            return number;
        }

        private static string FormatTenDigits(string digits) =>
            $"({digits.Substring(0, 3)}) {digits.Substring(3, 3)}-{digits.Substring(6)}";
    }
}
