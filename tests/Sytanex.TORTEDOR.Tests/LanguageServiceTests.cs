using System.Globalization;
using System.Resources;
using Sytanex.TORTEDOR.Services.Config;
using Xunit;

namespace Sytanex.TORTEDOR.Tests
{
    public class LanguageServiceTests
    {
        [Fact]
        public void TextsComeFromTheResourcesAndFallBackToTheNeutralCulture()
        {
            var resources = new ResourceManager("Sytanex.TORTEDOR.Desktop.Properties.Resources", typeof(LanguageServiceTests).Assembly);
            LanguageService.Init(resources, new CultureInfo("fr-FR"));

            Assert.Equal("Yes", LanguageService.Current.DialogYesButton);
            Assert.Equal("Please enter a valid e-mail address.", LanguageService.Current.TrialInvalidEmail);
        }
    }
}
