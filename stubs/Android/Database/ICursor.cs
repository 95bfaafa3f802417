// Stand-in for Mono.Android: Android.Database.ICursor.
namespace Android.Database
{
    /// <summary>
    /// Only four of Android's cursor members.
    /// </summary>
    public interface ICursor
    {
        bool MoveToFirst();

        int GetColumnIndexOrThrow(string columnName);

        string GetString(int columnIndex);

        void Close();
    }
}
