/*
 * JSON value wrapper contract. It combines list and ordered-dictionary access with type checks,
 * plus typed getters and setters for six scalar kinds: bool, double, int, long, string and float.
 */
using System.Collections;
using System.Collections.Specialized;

namespace LitJson
{
    public interface IJsonWrapper : IList, IOrderedDictionary
	{
		bool IsArray { get; }
		bool IsBoolean { get; }
		bool IsDouble { get; }
		bool IsInt { get; }
		bool IsLong { get; }
		bool IsObject { get; }
		bool IsString { get; }
        bool IsFloat { get; }

        bool GetBoolean ();
		double GetDouble ();
		int    GetInt ();
		long   GetLong ();
		string GetString ();
        float GetFloat();

        void SetBoolean (bool val);
		void SetDouble (double val);
		void SetInt (int val);
		void SetLong (long val);
		void SetString (string val);
        void SetFloat(float val);

        /// <summary>
        /// One overload returns the JSON text; the other writes into a supplied writer.
        /// </summary>
        string ToJson ();
		void   ToJson (JsonWriter writer);
	}
}
