/*
 * Runs a generic LiteDB repository through create, retrieve by id and by predicate, update, delete
 * and list, against a database file in a new temporary folder.
 */
using System;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using VelriVik.Database.LiteDB;
using Xunit;

namespace ProjectHermes.Tests.Database
{
    public class BaseRepositoryTests
    {
        /// <summary>
        /// The repository is given the Id value on retrieve and delete, so records are found by
        /// this property.
        /// </summary>
        public class Note
        {
            public string Id { get; set; }
            public string Text { get; set; }
        }

        [Fact]
        public async Task Record_IsStoredReadChangedAndDeleted()
        {
            var folder = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"))).FullName;
            var factory = new LiteDbFactory(Path.Combine(folder, "Hermes.db"));
            var repository = new BaseRepository<Note>(factory);
            try
            {
                await repository.Create(new Note { Id = "n1", Text = "first" });
                Assert.Equal("first", (await repository.Retrieve("n1")).Text);

                await repository.Update(new Note { Id = "n1", Text = "changed" });
                // The predicate query returns a collection, so Single also proves that the update
                // replaced the record instead of adding a second one.
                Assert.Equal("n1", (await repository.Retrieve(note => note.Text == "changed")).Single().Id);

                await repository.Delete("n1");
                Assert.Null(await repository.Retrieve("n1"));
                Assert.Empty(await repository.RetrieveAll());
            }
            finally
            {
                // The factory holds the database file, so it is disposed before the folder is
                // removed; otherwise the file could still be in use.
                factory.Dispose();
                Directory.Delete(folder, true);
            }
        }
    }
}
