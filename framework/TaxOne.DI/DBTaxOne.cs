/*
 * Points the TaxOne database adapter at SBO_TaxOne and offers static helpers that create, query
 * and save TableAdapter rows there. Every generic helper starts from CreateObject<TT>(), which
 * copies DBName from the shared Instance. The helper then builds a TableQuery, sets a key, or
 * hands a list to SaveLines.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Reflection;
using Nampula.DI;

namespace TaxOne.DI
{
    // O banco próprio do TaxOne ("SBO_TaxOne"): as tabelas são as classes TableAdapter deste assembly.
    public class DBTaxOne : DataBaseAdapter
    {
        /// <summary>
        /// Shared instance; every parameterless CreateObject call copies its DataBaseName.
        /// </summary>
        public static readonly DBTaxOne Instance = new DBTaxOne();

        public DBTaxOne() : base()
        {
            DataBaseName = "SBO_TaxOne";
            Assembly = Assembly.GetExecutingAssembly();
        }

        public static TT CreateObject<TT>() where TT : DataObject, new()
        {
            var obj = new TT();
            obj.DBName = Instance.DataBaseName;
            return obj;
        }

        // Um objeto de outro banco (uma tabela de uma empresa SAP, como County do banco da empresa).
        public static TT CreateObject<TT>(string pDbName) where TT : DataObject, new()
        {
            var obj = new TT();
            obj.DBName = pDbName;
            return obj;
        }

        /// <summary>
        /// Each pair adds a QueryParam for the column named by its key with its value; with no
        /// pairs the query has no conditions.
        /// </summary>
        public static List<TT> GetAll<TT>(params KeyValuePair<string, object>[] pParams) where TT : TableAdapter, new()
        {
            var obj = CreateObject<TT>();
            var query = new TableQuery(obj);
            foreach (var param in pParams)
                query.Where.Add(new QueryParam(obj.Collumns[param.Key], param.Value));
            return obj.FillCollection<TT>(query);
        }

        public static DataTable GetData<TT>(params KeyValuePair<string, object>[] pParams) where TT : TableAdapter, new()
        {
            var obj = CreateObject<TT>();
            var query = new TableQuery(obj);
            foreach (var param in pParams)
                query.Where.Add(new QueryParam(obj.Collumns[param.Key], param.Value));
            return obj.GetData(query);
        }

        /// <summary>
        /// Works only for tables with a single key field: more than one throws
        /// ArgumentOutOfRangeException, and none makes First() throw. A missing row returns null,
        /// or throws a not-found message when pObjDescription is given, as in
        /// ArchiveService.SaveFileAt.
        /// </summary>
        public static TT GetByKey<TT>(object pId, string pObjDescription = null) where TT : TableAdapter, new()
        {
            var obj = CreateObject<TT>();
            if (obj.KeyFields.Count > 1)
                throw new ArgumentOutOfRangeException("pId");
            obj.KeyFields.First().Value = pId;
            if (obj.GetByKey())
                return obj;
            if (!string.IsNullOrEmpty(pObjDescription))
                throw new Exception($"Não encontrado [{pObjDescription}] com o código [{pId}]");
            return null;
        }

        /// <summary>
        /// One adapter created for the TaxOne database saves the whole list through SaveLines.
        /// </summary>
        public static void Save<TT>(List<TT> pList) where TT : TableAdapter, new()
        {
            var obj = CreateObject<TT>();
            obj.SaveLines(pList);
        }

        public static void Save<TT>(TT pObj) where TT : TableAdapter, new()
        {
            // Saves a single object by wrapping it in a one-item list.
            Save(new List<TT> { pObj });
        }
    }
}
