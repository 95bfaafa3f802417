/*
 * Declares how repositories obtain, checkpoint, close and dispose one LiteDB async database.
 */
using System.Threading.Tasks;
using LiteDB;
using LiteDB.Async;

namespace VelriVik.Database.LiteDB
{
    public interface ILiteDbFactory
    {
        LiteDatabaseAsync RetrieveDatabaseInstance();
        void CloseDatabase();
        Task Checkpoint();
        void Dispose();
    }
}
