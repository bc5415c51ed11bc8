/*
 * Runs IMysqlDb against a live database, each test resolving it through Db(), which builds the
 * shared container only once. Each test writes rows, reads them back and checks that every value
 * survives the round trip. Removal happens in a finally block, so a failed assertion leaves no
 * rows behind for later tests or reruns. Lookups use the Id read from each object after Add or
 * BulkInsert, so the tests need that Id to be set by then. The last test covers empty and unknown
 * input: a missing id, an empty list and an empty table name.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Miverio.IA.Infrastructure.Core.Ioc;
using RelationshipDepict.Data;
using Xunit;

namespace RelationshipDepict.Tests
{
    /// <summary>
    /// MysqlDb (RelationshipDepict.Data) as the program's container gives it, against MariaDB on 127.0.0.1
    /// (connection string "Mysql" in App.config, schema RelationshipDepict.Data/schema.sql).
    /// </summary>
    public class DataTests
    {
        /// <summary>
        /// Init runs only while Container.Current is null, so every call after the first resolves
        /// from the same container. That container is built from the assembly that declares
        /// IMysqlDb.
        /// </summary>
        private static IMysqlDb Db()
        {
            if (Container.Current == null)
            {
                Container.Init(typeof(IMysqlDb).Assembly);
            }
            return Container.Resolve<IMysqlDb>();
        }

        [Fact]
        public void ArchiveIsAddedFoundUpdatedListedAndDeleted()
        {
            var db = Db();
            // These are values a round trip must keep unchanged: an apostrophe and non-ASCII text
            // in Name, a raw byte array, and a time with whole seconds.
            var archive = new t_rs_surveyarchive
            {
                Name = "案件 O'Neil",
                Code = "A-1",
                Istop = 1,
                Thumbnail = new byte[] { 1, 2, 3 },
                Opentime = new DateTime(2024, 5, 6, 7, 8, 9),
                Createtime = new DateTime(2024, 5, 6, 7, 8, 9),
                Creator = "tester"
            };
            db.Add(archive);
            // The delete in finally runs even when an assertion inside fails.
            try
            {
                var found = db.FindByID<t_rs_surveyarchive>(archive.Id);
                Assert.Equal("案件 O'Neil", found.Name);
                Assert.Equal(new byte[] { 1, 2, 3 }, found.Thumbnail);
                Assert.Equal(archive.Opentime, found.Opentime);
                Assert.True(db.ExistByID<t_rs_surveyarchive>(archive.Id));

                // Only Name and Istop change here, and the check on Code below shows that Update
                // keeps columns that were not edited.
                found.Name = "renamed";
                found.Istop = 0;
                db.Update(found);
                var updated = db.FindByID<t_rs_surveyarchive>(archive.Id);
                Assert.Equal("renamed", updated.Name);
                Assert.Equal(0, updated.Istop);
                Assert.Equal("A-1", updated.Code);

                Assert.Contains(db.FindAll<t_rs_surveyarchive>(), a => a.Id == archive.Id && a.Name == "renamed");
            }
            finally
            {
                db.Delete<t_rs_surveyarchive>(archive.Id);
            }
            // After the delete, a lookup by the same id gives null and the existence check gives
            // false.
            Assert.Null(db.FindByID<t_rs_surveyarchive>(archive.Id));
            Assert.False(db.ExistByID<t_rs_surveyarchive>(archive.Id));
        }

        [Fact]
        public void BulkInsertWritesEveryRowWithQuotesCommasAndLineBreaks()
        {
            var db = Db();
            // A fresh task id marks this test's rows, so the cleanup below can remove them all
            // with one parameterised delete.
            var taskId = Guid.NewGuid().ToString();
            // The three values are a plain number, one holding a comma and double quotes, and one
            // holding CRLF. Select's index i gives Personid "p0".."p2" and Isarchives 0..2.
            var rows = new[] { "13800000001", "a,\"b\"", "line1\r\nline2" }
                .Select((v, i) => new t_rs_person_element
                {
                    Taskid = taskId,
                    Personid = "p" + i,
                    Elementtype = "PHONE",
                    Isarchives = i,
                    Elementvalue = v,
                    Createtime = new DateTime(2024, 1, 2, 3, 4, 5)
                }).ToList();
            try
            {
                // BulkInsert returns the number of rows written, which is 3 here. The table name
                // comes from GetTableName, not a literal.
                Assert.Equal(3, db.BulkInsert(rows, db.GetTableName<t_rs_person_element>()));
                foreach (var row in rows)
                {
                    var read = db.FindByID<t_rs_person_element>(row.Id);
                    Assert.Equal(row.Elementvalue, read.Elementvalue);
                    Assert.Equal(row.Isarchives, read.Isarchives);
                    Assert.Equal(row.Createtime, read.Createtime);
                }
            }
            finally
            {
                db.SqlDapper.ExecuteCommand("delete from t_rs_person_element where Taskid=@TaskId", new { TaskId = taskId });
            }
        }

        [Fact]
        public void BulkInsertSqlStatementStoresValuesAsGiven()
        {
            var db = Db();
            // The first Name mixes an apostrophe, a backslash and double quotes, the second is
            // null, and the bool differs between the two rows.
            var types = new List<t_rs_friendtype>
            {
                new t_rs_friendtype { FromUserId = "u1", Name = "it's \\ \"quoted\"", Createtime = new DateTime(2024, 3, 4, 5, 6, 7), CanEditAndDelete = true },
                new t_rs_friendtype { FromUserId = "u1", Name = null, Createtime = new DateTime(2024, 3, 4, 5, 6, 8), CanEditAndDelete = false }
            };
            try
            {
                // BulkInsertSql only builds the statement text; ExecuteCommand runs it and reports
                // success as a bool.
                Assert.True(db.SqlDapper.ExecuteCommand(db.BulkInsertSql(types, "t_rs_friendtype")));
                var first = db.FindByID<t_rs_friendtype>(types[0].Id);
                Assert.Equal("it's \\ \"quoted\"", first.Name);
                Assert.True(first.CanEditAndDelete);
                Assert.Equal(types[0].Createtime, first.Createtime);
                var second = db.FindByID<t_rs_friendtype>(types[1].Id);
                Assert.Null(second.Name);
                Assert.False(second.CanEditAndDelete);
            }
            finally
            {
                types.ForEach(t => db.Delete<t_rs_friendtype>(t.Id));
            }
        }

        [Fact]
        public void DeleteTaskRemovesOnlyThatCasesRows()
        {
            var db = Db();
            // Each phone gets its own task id, so the stored procedure DeleteTask, called with
            // gone's id, must leave kept in place.
            var kept = new t_rs_phone { Taskid = Guid.NewGuid().ToString(), Hm = "13800000002" };
            var gone = new t_rs_phone { Taskid = Guid.NewGuid().ToString(), Hm = "13800000003" };
            db.Add(kept);
            db.Add(gone);
            try
            {
                db.SqlDapper.ExecuteCommand("call DeleteTask(@TaskId)", new { TaskId = gone.Taskid });
                Assert.False(db.ExistByID<t_rs_phone>(gone.Id));
                Assert.True(db.ExistByID<t_rs_phone>(kept.Id));
            }
            finally
            {
                // gone is deleted again here, which relies on Delete of a missing id not throwing,
                // as the last test checks.
                db.Delete<t_rs_phone>(kept.Id);
                db.Delete<t_rs_phone>(gone.Id);
            }
        }

        [Fact]
        public void NothingFoundOrNothingToWriteReportsNothing()
        {
            var db = Db();
            var unknown = Guid.NewGuid().ToString();
            Assert.Null(db.FindByID<t_rs_surveyarchive>(unknown));
            Assert.False(db.ExistByID<t_rs_surveyarchive>(unknown));
            db.Delete<t_rs_surveyarchive>(unknown);
            // An empty list writes 0 rows, and so does a non-empty list with an empty table name.
            Assert.Equal(0, db.BulkInsert(new List<t_rs_person_element>(), "t_rs_person_element"));
            Assert.Equal(0, db.BulkInsert(new List<t_rs_person_element> { new t_rs_person_element() }, ""));
            // With an empty list, the generated statement makes ExecuteCommand return false.
            Assert.False(db.SqlDapper.ExecuteCommand(db.BulkInsertSql(new List<t_rs_friendtype>(), "t_rs_friendtype")));
        }
    }
}
