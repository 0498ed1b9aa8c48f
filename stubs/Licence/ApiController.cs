/*
 * Stand-in for the maker's licence client library, which can't be had here. It calls no licence
 * server and its licence check always refuses: Check and IsFull are false, and this is never a
 * preview release without a login, so the add-in's development shortcut is never taken either.
 */
using System;
using zalrator.Revit.Api.Services;

namespace zalrator.Revit.Api
{
    public interface IApiController
    {
        void UpdateUri(string uri);
        void Finish();
        bool Check();
        bool IsFull();
        void Show(string text);
        IFileService GetFileService();
    }

    public class ApiController : IApiController
    {
        /// <summary>No server is called, so the address is not used.</summary>
        public void UpdateUri(string uri) { }
        public void Finish() { }
        public bool Check() => false;
        public bool IsFull() => false;
        public void Show(string text) => Console.WriteLine(text);
        public IFileService GetFileService() => null;
    }
}

namespace zalrator.Revit.Api.Services
{
    public interface IFileService { }
}

namespace zalrator.Revit.Api.Revit
{
    public static class RevitApplicationPreview
    {
        public static bool IsPreviewReleaseNotLoggedIn() => false;
    }
}

namespace zalrator.Revit.Aps
{
    public static class Instance
    {
        public static void Initialize() { }
    }
}
