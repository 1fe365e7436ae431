/*
 * Stores script health readings in a LiteDB file inside the log folder and reads them back for
 * trend charts. Each script gets its own collection, and each reading is a free-form document.
 * GetKeys lists which numeric fields exist per script, GetData pulls one field from every record,
 * and CalculateTrendLine turns those values into a numbered series. Every call opens and closes
 * the database file on its own.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using LiteDB;

namespace Pelmemex.Core.Utilities 
{
    public static class HealthStatistics
    {
        /// <summary>
        /// Reading PelmemexDirectories.Log here runs that class's static constructor, so the log
        /// folder exists before the database is first opened.
        /// </summary>
        static string HealthDB = PelmemexDirectories.Log + "HealthStatistics.db";

        public static void AddRecord(string scriptName, BsonDocument record)
        {
            using (var db = new LiteDatabase(HealthDB))
            {
                var col = db.GetCollection(scriptName);

                // Any "id" value the caller already put in the record is overwritten with a fresh
                // ObjectId.
                record["id"] = ObjectId.NewObjectId();

                col.Insert(record);

                col.EnsureIndex("id");
            }
        }

        /// <summary>
        /// Every record of every collection is scanned. A collection-field pair is added the first
        /// time a numeric value is seen for it. If a field holds text in early records and a number
        /// later, it is still listed. Item1 is "collectionName-fieldName", Item2 is the collection
        /// and Item3 is the field.
        /// </summary>
        public static List<Tuple<string, string, string>> GetKeys()
        {
            var result = new List<Tuple<string, string, string>>();

            using(var db = new LiteDatabase(HealthDB))
            {
                foreach(var collectionName in db.GetCollectionNames())
                {
                    foreach (var record in db.GetCollection(collectionName).FindAll().ToArray())
                    {
                        foreach(var element in record.GetElements())
                        {
                            var description = collectionName + "-" + element.Key;
                            if (result.Find(x => x.Item1 == description) == null)
                            {
                                if (element.Value.IsNumber)
                                    result.Add(new Tuple<string, string, string>(
                                        description, collectionName, element.Key));
                            }
                        }
                    }
                }
            }

            return result;
        }

        public static BsonValue[] GetData(string scriptName, string key)
        {
            var values = new List<BsonValue>();

            using (var db = new LiteDatabase(HealthDB))
            {
                var col = db.GetCollection(scriptName);

                foreach (var record in col.FindAll())
                {
                    // Records that lack the key contribute a null BsonValue, so the result has one
                    // entry per record in collection order.
                    values.Add(record[key]);
                }
            }

            return values.ToArray();
        }

        /// <summary>
        /// Values that are not numbers (null, text) are dropped, and the remaining values are
        /// numbered 1, 2, 3 and so on in order. For example, values [3, null, 5] become
        /// numericalValues [3, 5] with unitIds [1, 2]. The ids count only the kept values.
        /// </summary>
        public static Trendline CalculateTrendLine(string scriptName, string key)
        {
            var values = GetData(scriptName, key);

            var numericalValues = new List<double>();
            var unitIds = new List<int>();
            var index = 0;

            for (var i = 0; i < values.Length; ++i)
            {
                if (values[i].IsNumber)
                {
                    numericalValues.Add(values[i].AsDouble);
                    unitIds.Add(++index);
                }
            }

            return new Trendline(
                numericalValues, 
                unitIds);
        }
    }
}
