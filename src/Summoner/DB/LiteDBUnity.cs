/*
 * Wraps a LiteDB LiteDatabase so callers reach collections and file storage by name through one
 * object. One of the InitDB overloads must run first; it creates the database from a connection
 * string or from a caller-supplied stream with an optional password. Every other member forwards
 * to _db, or to a collection fetched by GetCollection<T> on each call. Generic members take the
 * collection name plus either a typed lambda or a BsonExpression. The file members work on the
 * database's FileStorage with string ids, and Dispose releases the database once.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq.Expressions;
using UnityEngine;
using LiteDB;

namespace Summoner.DB
{
    public class LiteDBUnity : IDisposable
    {
        /// <summary>
        /// Stays null until InitDB runs; calling any other member before then, Dispose included,
        /// throws a NullReferenceException.
        /// </summary>
        private LiteDatabase _db = null;
        private bool disposedValue = false;

        public LiteDBUnity()
        {
        }

        /// <summary>
        /// Each call replaces _db with a new database. A null mapper lets LiteDB fall back to its
        /// global mapper.
        /// </summary>
        public void InitDB(string connectionString, BsonMapper mapper = null)
        {
            _db = new LiteDatabase(connectionString, mapper);
        }

        public void InitDB(Stream stream, BsonMapper mapper = null, string password = null)
        {
            // Builds the engine over the given stream rather than a file path; a null password
            // means the data is not encrypted.
            _db = new LiteDatabase(new LiteDB.Engine.LiteEngine(new LiteDB.Engine.EngineSettings { DataStream = stream, Password = password }), mapper);
        }

        public ILiteCollection<T> GetCollection<T> (string tableName) where T : new ()
        {
            // Fetched anew on every call. All typed helpers below go through here, so T is mapped
            // with the mapper given to InitDB.
            return _db.GetCollection<T> (tableName);
        }

        public ILiteCollection<BsonDocument> GetCollection (string tableName)
        {
            return _db.GetCollection (tableName);
        }

        public IEnumerable<string> GetCollectionNames ()
        {
            return _db.GetCollectionNames ();
        }

        public bool RenameCollection (string tableName, string newName)
        {
            return _db.RenameCollection (tableName, newName);
        }

        public bool CollectionExists(string tableName)
        {
            return _db.CollectionExists (tableName);
        }

        public bool DropCollection(string tableName)
        {
            return _db.DropCollection (tableName);
        }

        public long Shrink ()
        {
            // Rebuilds the data file to reclaim free space and returns the long value that Rebuild
            // reports.
            return _db.Rebuild ();
        }



        /// <summary>
        /// Passes the password in RebuildOptions, so the rebuilt file is written under this
        /// password.
        /// </summary>
        public long Shrink (string password)
        {
            return _db.Rebuild (new LiteDB.Engine.RebuildOptions { Password = password });
        }

        public int Count<T> (string tableName) where T : new ()
        {
            // Count returns int; use LongCount for collections that may exceed Int32.MaxValue
            // documents.
            return GetCollection<T> (tableName).Count ();
        }

        public int Count<T> (string tableName, Expression<Func<T, bool>> predicate) where T : new ()
        {
            return GetCollection<T> (tableName).Count (predicate);
        }

        public int Count<T> (string tableName, BsonExpression query) where T : new ()
        {
            return GetCollection<T> (tableName).Count (query);
        }

        public void EnsureIndex<T> (string tableName, string field, bool unique = false) where T : new ()
        {
            GetCollection<T> (tableName).EnsureIndex (field, unique);
        }

        public void EnsureIndex<T, K> (string tableName, Expression<Func<T, K>> property, bool unique = false) where T : new ()
        {
            GetCollection<T> (tableName).EnsureIndex (property, unique);
        }

        public bool Exists<T> (string tableName, BsonExpression query) where T : new ()
        {
            return GetCollection<T> (tableName).Exists (query);
        }

        public bool Exists<T> (string tableName, Expression<Func<T, bool>> predicate) where T : new ()
        {
            return GetCollection<T> (tableName).Exists (predicate);
        }

        public int Delete<T> (string tableName, BsonExpression query) where T : new ()
        {
            return GetCollection<T> (tableName).DeleteMany (query);
        }

        public int Delete<T> (string tableName, Expression<Func<T, bool>> predicate) where T : new ()
        {
            return GetCollection<T> (tableName).DeleteMany (predicate);
        }

        public void DropIndex<T> (string tableName, BsonValue id) where T : new ()
        {
            // The BsonValue is converted with AsString and used as the name of the index to drop.
            GetCollection<T> (tableName).DropIndex (id.AsString);
        }

        /// <summary>
        /// skip defaults to 0 and limit to Int32.MaxValue, so by default every match is returned.
        /// For example, skip 20 with limit 10 gives the third page of ten.
        /// </summary>
        public IEnumerable<T> Find<T> (string tableName, Expression<Func<T, bool>> predicate, int skip = 0, int limit = Int32.MaxValue) where T : new ()
        {
            return GetCollection<T> (tableName).Find (predicate, skip, limit);
        }

        public IEnumerable<T> Find<T> (string tableName, BsonExpression query, int skip = 0, int limit = Int32.MaxValue) where T : new ()
        {
            return GetCollection<T> (tableName).Find (query, skip, limit);
        }

        public IEnumerable<T> FindAll<T> (string tableName) where T : new ()
        {
            return GetCollection<T> (tableName).FindAll ();
        }

        public T FindById<T> (string tableName, BsonValue id) where T : new ()
        {
            return GetCollection<T> (tableName).FindById (id);
        }

        public T FindOne<T> (string tableName, BsonExpression query) where T : new ()
        {
            return GetCollection<T> (tableName).FindOne (query);
        }

        public T FindOne<T> (string tableName, Expression<Func<T, bool>> predicate) where T : new ()
        {
            return GetCollection<T> (tableName).FindOne (predicate);
        }

        public IEnumerable<BsonDocument> GetIndexes<T> (string tableName) where T : new ()
        {
            // Index definitions are read from LiteDB's $indexes system collection. The filter
            // binds the collection name as parameter @0 instead of splicing it into the expression
            // text.
            return _db.GetCollection ("$indexes").Find (BsonExpression.Create ("collection = @0", tableName));
        }

        public ILiteCollection<T> Include<T> (string tableName, string path) where T : new ()
        {
            // Queries must run on the returned collection. The Find helpers here fetch their own
            // collection through GetCollection<T> and do not carry this include.
            return GetCollection<T> (tableName).Include (path);
        }

        public ILiteCollection<T> Include<T, K> (string tableName, Expression<Func<T, K>> dbref) where T : new ()
        {
            return GetCollection<T> (tableName).Include (dbref);
        }

        public BsonValue Insert<T> (string tableName, T document) where T : new ()
        {
            // Returns the stored document's id, which LiteDB generates when the document has none.
            return GetCollection<T> (tableName).Insert (document);
        }

        public long LongCount<T> (string tableName) where T : new ()
        {
            return GetCollection<T> (tableName).LongCount ();
        }

        public long LongCount<T> (string tableName, Expression<Func<T, bool>> predicate) where T : new ()
        {
            return GetCollection<T> (tableName).LongCount (predicate);
        }

        public long LongCount<T> (string tableName, BsonExpression query) where T : new ()
        {
            return GetCollection<T> (tableName).LongCount (query);
        }

        public BsonValue Max<T> (string tableName) where T : new ()
        {
            return GetCollection<T> (tableName).Max ();
        }

        public BsonValue Max<T> (string tableName, string field) where T : new ()
        {
            return GetCollection<T> (tableName).Max (field);
        }

        public BsonValue Max<T, K> (string tableName, Expression<Func<T, K>> property) where T : new ()
        {
            // The typed Max returns K, so the value is wrapped in a BsonValue to match the other
            // overloads; the typed Min below does the same.
            return new BsonValue (GetCollection<T> (tableName).Max (property));
        }

        public BsonValue Min<T> (string tableName) where T : new ()
        {
            return GetCollection<T> (tableName).Min ();
        }

        public BsonValue Min<T> (string tableName, string field) where T : new ()
        {
            return GetCollection<T> (tableName).Min (field);
        }

        public BsonValue Min<T, K> (string tableName, Expression<Func<T, K>> property) where T : new ()
        {
            return new BsonValue (GetCollection<T> (tableName).Min (property));
        }

        public bool Update<T> (string tableName, T document) where T : new ()
        {
            return GetCollection<T> (tableName).Update (document);
        }

        public int Update<T> (string tableName, IEnumerable<T> documents) where T : new ()
        {
            return GetCollection<T> (tableName).Update (documents);
        }

        public bool Update<T> (string tableName, BsonValue id, T document) where T : new ()
        {
            // Returns false when no document has the given id. The Upsert overloads below insert
            // in that case instead.
            return GetCollection<T> (tableName).Update (id, document);
        }

        public bool Upsert<T> (string tableName, T document) where T : new ()
        {
            // Returns true when the document was inserted and false when an existing one was
            // updated.
            return GetCollection<T> (tableName).Upsert (document);
        }

        public int Upsert<T> (string tableName, IEnumerable<T> documents) where T : new ()
        {
            return GetCollection<T> (tableName).Upsert (documents);
        }

        public bool Upsert<T> (string tableName, BsonValue id, T document) where T : new ()
        {
            return GetCollection<T> (tableName).Upsert (id, document);
        }

        public LiteFileInfo<string> Upload (string id, string filename)
        {
            // Uploads the file at the given path under id; the next overload reads the content
            // from a stream instead.
            return _db.FileStorage.Upload (id, filename);
        }

        public LiteFileInfo<string> Upload (string id, string filename, Stream stream)
        {
            return _db.FileStorage.Upload (id, filename, stream);
        }

        public void Download (string id, Stream stream)
        {
            _db.FileStorage.Download (id, stream);
        }

        public bool Delete (string id)
        {
            return _db.FileStorage.Delete (id);
        }

        public bool Exists (string id)
        {
            return _db.FileStorage.Exists (id);
        }

        public IEnumerable<LiteFileInfo<string>> Find (string startsWith)
        {
            // Turns the prefix into a LIKE pattern. For example, "img/" becomes "img/%" and
            // matches ids such as "img/a.png"; a % or _ inside the prefix also acts as a wildcard.
            return _db.FileStorage.Find ("_id LIKE @0", startsWith + "%");
        }

        public IEnumerable<LiteFileInfo<string>> FindAll ()
        {
            return _db.FileStorage.FindAll ();
        }

        public LiteFileInfo<string> FindById (string id)
        {
            return _db.FileStorage.FindById (id);
        }

        public LiteFileStream<string> OpenRead (string id)
        {
            return _db.FileStorage.OpenRead (id);
        }

        public LiteFileStream<string> OpenWrite (string id, string filename, BsonDocument metadata = null)
        {
            // Returns a stream the caller writes the file content into; the optional metadata is
            // stored with the file entry.
            return _db.FileStorage.OpenWrite (id, filename, metadata);
        }

        public bool SetMetadata (string id, BsonDocument metadata)
        {
            return _db.FileStorage.SetMetadata (id, metadata);
        }

        /// <summary>
        /// Static, so it can be read before any instance exists or InitDB has run.
        /// </summary>
        public static string DBPath
        {
            get
            {
                return AssetPath.DocumentsPath;
            }
        }


        #region IDisposable Support
        protected virtual void Dispose(bool disposing)
        {
            // disposedValue turns every Dispose call after the first into a no-op.
            if (!disposedValue)
            {
                // The database is released only when disposing is true, which is the path
                // Dispose() takes.
                if (disposing)
                {
                    _db.Dispose ();
                }

                disposedValue = true;
            }
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }
        #endregion
    }
}
