/*
 * A WPF validation rule that rejects only non-blank text without an '@'. Null, blank and
 * non-string values all pass, since a non-string becomes null through the 'as' cast.
 */
using System.Linq;
using System.Windows.Controls;

namespace BrariVo.UI.Validation
{
    public class EmailValidationRule : ValidationRule
    {
        public EmailValidationRule() : base() 
        { 
        }
        
        public override ValidationResult Validate(object value, System.Globalization.CultureInfo cultureInfo)
        {
            var email = value as string;

            // For example, 'abc' fails, while '@' and 'a@' pass, because only the presence of '@'
            // is checked.
            if(! string.IsNullOrWhiteSpace(value: email) && ! email.Contains(value: '@'))
            {
                return new ValidationResult(false, "Incorrect email format");
            }
            else
            {
                return new ValidationResult(true, null);
            }
        }
    }
}
