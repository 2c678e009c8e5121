// Stands in for the maker's libraries IXTEREN.Util, IXTEREN.Util.DAL, IXTEREN.Util.Tipos and
// IXTEREN.Util.DML.
using System;
using System.ComponentModel;
using System.Data;
using System.Reflection;

namespace IXTEREN.Util
{
    public static class Constantes
    {
        /// <summary>
        /// Marks a date that has not happened yet (not paid, not closed, not cancelled).
        /// </summary>
        public static readonly DateTime DataIndeterminada = new DateTime(1900, 1, 1);
    }
}

namespace IXTEREN.Util.DAL
{
    /// <summary>
    /// Reads DataRow columns; a database null gives the type's default value.
    /// </summary>
    public static class DataRowExtensions
    {
        public static bool ExisteCampo(this DataRow dr, string pCampo)
        {
            return dr.Table.Columns.Contains(pCampo);
        }

        public static string FieldToString(this DataRow dr, string pCampo)
        {
            return Convert.ToString(dr[pCampo]);
        }

        public static int FieldToInt(this DataRow dr, string pCampo)
        {
            return dr.IsNull(pCampo) ? 0 : Convert.ToInt32(dr[pCampo]);
        }

        public static double FieldToDouble(this DataRow dr, string pCampo)
        {
            return dr.IsNull(pCampo) ? 0 : Convert.ToDouble(dr[pCampo]);
        }

        public static DateTime FieldToDateTime(this DataRow dr, string pCampo)
        {
            return dr.IsNull(pCampo) ? DateTime.MinValue : Convert.ToDateTime(dr[pCampo]);
        }
    }
}

namespace IXTEREN.Util.Tipos
{
    public static class EnumExtensions
    {
        /// <summary>
        /// The member's stored code, given by its DefaultValue attribute.
        /// </summary>
        public static string ToDefaultValue(this Enum pValor)
        {
            FieldInfo campo = pValor.GetType().GetField(pValor.ToString());
            return Convert.ToString(campo?.GetCustomAttribute<DefaultValueAttribute>()?.Value);
        }
    }
}

namespace IXTEREN.Util.DML
{
    /// <summary>
    /// Kind of bank account, stored as its number; no member is called here.
    /// </summary>
    public enum TipoContaBancaria
    {
    }
}
