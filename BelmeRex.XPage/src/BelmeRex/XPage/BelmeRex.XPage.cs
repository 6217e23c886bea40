/*
 * Declares small value types that bundle related values so they travel as one item: a column with
 * a value, a column name with its caption, a schema with an object, table settings, a type with an
 * instance, and an object with an event name and delegate. Each constructor only copies its
 * arguments into public fields without checks, so nulls are stored as given.
 */
using System;
using System.Data;
using System.Data.Common;
using BelmeRex;
using BelmeRex.XmlControl;
using System.Web.UI;

namespace BelmeRex.XPage
{
    /// <summary>
    /// Copying this struct copies its fields, but both copies still refer to the same DataColumn
    /// object.
    /// </summary>
    public struct DCDefaultValue
    {
        public DataColumn dc;
        public object Value;
        public DCDefaultValue(DataColumn dc, object Value)
        { 
            this.dc=dc;
            this.Value=Value;
        }
    }
    
    /// <summary>
    /// A default-constructed instance leaves both strings null, not empty.
    /// </summary>
    public struct DataColumnCaptionStruct
    {
        /// <summary>
        /// Сolumn name
        /// </summary>
        public string ColumnName;
        /// <summary>
        /// Caption or label
        /// </summary>
        public string Caption;
        /// <summary>
        /// Consturctor
        /// </summary>
        /// <param name="name">Column name</param>
        /// <param name="caption">Caption or label</param>
        public DataColumnCaptionStruct(string name, string caption)
        {
            ColumnName = name;
            Caption = caption;
        }
    }

    public struct TableEventStruct
    {
        public XmlControlSchema xcs;
        public object obj;
        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="xcs"></param>
        /// <param name="obj"></param>
        public TableEventStruct(XmlControlSchema xcs, object obj)
        {
            this.xcs = xcs;
            this.obj = obj;
        }
    }

    /// <summary>
    /// The constructor takes seven values by position, and several are strings, so argument order
    /// alone decides which field each one fills.
    /// </summary>
    public struct TablePropertyStruct
    {
        public string Caption;
        public string SQL;
        public bool Load;
        public string Local;
        public string From;
        public string Type;
        public bool SQLDebug;
        public TablePropertyStruct(
            string caption,
            string sql,
            bool load,
            string local,
            string from,
            string type, bool sqldebug)
        {
            Caption = caption;
            SQL = sql;
            Load = load;
            Local = local;
            From = from;
            Type = type;
            SQLDebug = sqldebug;
        }
    }


    /// <summary>
    /// The type and the instance are stored separately, and nothing here ties Instance to
    /// SignatureType.
    /// </summary>
    public struct NoneSignatureStruct
    {
        public Type SignatureType;
        public object Instance;
        public NoneSignatureStruct(
            Type signatureType,
            object instance)
        {
            SignatureType = signatureType;
            Instance = instance;
        }
    }

    /// <summary>
    /// The event is held only by its name as text, and nothing here checks that the delegate
    /// matches that event.
    /// </summary>
    public struct RemoveEventStruct
    {
        public object obj;
        public string EventName;
        public Delegate dele;
        public RemoveEventStruct(
            object Obj,
            string EventName,
            Delegate Dele)
        {
            obj = Obj;
            this.EventName = EventName;
            dele = Dele;
        }
    }
}
