/*
 * Checks App, App.Logger and AppApi from outside: that App's startup and shutdown reach AppApi
 * under three add-in names and not under a fourth, as seen in the text that Host.Console returns
 * for the calls run inside it; that the log file keeps a line written while the file exists; and
 * the Api licence flags and version string after AppApi starts.
 */
using System.IO;
using Autodesk.Revit.UI;
using Xunit;
using zalrator.SuperDimension;

namespace SuperDimension.Tests
{
    public class AppTests
    {
        [Theory]
        [InlineData("SuperDimension", true)]
        [InlineData("zalrator.AppLoader", true)]
        [InlineData("zalrator.Console", true)]
        [InlineData("Sample.Loader", false)]
        public void Loader_forwards_startup_and_shutdown_only_under_a_valid_add_in_name(string addInName, bool forwarded)
        {
            var application = new UIControlledApplication(addInName);
            var app = new App();
            var output = Host.Console(() =>
            {
                Assert.Equal(Result.Succeeded, app.OnStartup(application));
                Assert.Equal(Result.Succeeded, app.OnShutdown(application));
            });
            Assert.Equal(forwarded, output.Contains("API_SUCCESS { OnStartup zalrator.SuperDimension.AppApi }"));
            Assert.Equal(forwarded, output.Contains("API_SUCCESS { OnShutdown zalrator.SuperDimension.AppApi }"));
        }

        [Fact]
        public void Log_is_written_only_while_its_file_exists()
        {
            App.Logger.Initialize(createFile: true);
            App.Logger.WriteLine("Test", "kept");
            Assert.Contains("Test kept", File.ReadAllText(App.Logger.FilePath));
            // The file is deleted before the second write, and the Initialize call without
            // createFile must not bring it back.
            File.Delete(App.Logger.FilePath);
            App.Logger.WriteLine("Test", "dropped");
            App.Logger.Initialize();
            Assert.False(File.Exists(App.Logger.FilePath));
        }

        [Fact]
        public void Licence_gate_stays_closed_after_startup()
        {
            Assert.Equal(Result.Succeeded, new AppApi().OnStartup(new UIControlledApplication("SuperDimension")));
            Assert.False(Api.CheckIsValid);
            Assert.True(Api.CheckIsNotFull);
            Assert.False(Api.IsFull);
            Assert.Equal("SuperDimension 1.0.0", Api.AppVersion);
        }
    }
}
