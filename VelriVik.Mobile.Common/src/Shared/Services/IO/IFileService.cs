/*
 * Declares two path properties and a method creating a file at a path.
 */
namespace VelriVik.Mobile.Common.Shared.Services.IO
{
    public interface IFileService
    {
        string DatabasePath { get; }
        string DocumentsPath { get; }
        void CreateFile(string filePath);
    }
}
