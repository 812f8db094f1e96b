using System;
using System.Data;
using System.Data.SqlClient;
using System.Text;

/// <summary>
/// Runs a stored procedure on the default connection from parameter strings
/// "Name|DBType|Size|Value|ParamType": the name without "@", DBType and ParamType as enum names or
/// numbers, Size a number or "None", Value as text (dates in the current culture).
/// </summary>
public class GenericStoreProcedure
{
    #region Enums

    /// <summary>The SQL type of a parameter; the values are those of SqlDbType.</summary>
    public enum ParamDBType
    {
        VARCHAR = (int)SqlDbType.VarChar,
        NVarChar = (int)SqlDbType.NVarChar,
        NVarchar = (int)SqlDbType.NVarChar,
        Int = (int)SqlDbType.Int,
        Date = (int)SqlDbType.DateTime
    }

    /// <summary>The kind of a parameter; every kind the pages use is a plain input parameter.</summary>
    public enum ParamType
    {
        String,
        Varchar,
        Normal
    }

    #endregion

    #region Procedures

    /// <summary>Runs sProcedure with the parameters (null entries skipped); every result set.</summary>
    public DataSet Procedure_DataSet(string[] aParameters, string sProcedure)
    {
        SqlCommand oCommand = new SqlCommand(sProcedure);
        oCommand.CommandType = CommandType.StoredProcedure;
        foreach (string sParameter in aParameters)
        {
            if (String.IsNullOrEmpty(sParameter))
            {
                continue;
            }
            string sName, sSize, sValue;
            ParamDBType eType = Parse(sParameter, out sName, out sSize, out sValue);
            SqlParameter oParameter = SQLProcedures.NewParameter(sName, (SqlDbType)eType, sValue);
            if (sSize != "None")
            {
                oParameter.Size = Int32.Parse(sSize);
            }
            oCommand.Parameters.Add(oParameter);
        }
        return new DBEngine(null).FillDataSet(oCommand);
    }

    /// <summary>The T-SQL text of the call, e.g. EXEC Name @A='x', @B=1 (for debug files).</summary>
    public string PrepareExecuteSpContent(string[] aParameters, string sProcedure)
    {
        StringBuilder sbCall = new StringBuilder("EXEC " + sProcedure);
        string sSeparator = " ";
        foreach (string sParameter in aParameters)
        {
            if (String.IsNullOrEmpty(sParameter))
            {
                continue;
            }
            string sName, sSize, sValue;
            ParamDBType eType = Parse(sParameter, out sName, out sSize, out sValue);
            sbCall.Append(sSeparator).Append('@').Append(sName).Append('=');
            sbCall.Append(eType == ParamDBType.Int ? sValue : "'" + sValue.Replace("'", "''") + "'");
            sSeparator = ", ";
        }
        return sbCall.ToString();
    }

    /// <summary>Splits "Name|DBType|Size|Value|ParamType" (the value may itself hold "|").</summary>
    private static ParamDBType Parse(string sParameter, out string sName, out string sSize, out string sValue)
    {
        string[] aParts = sParameter.Split('|');
        sName = aParts[0].TrimStart('@');
        sSize = aParts[2];
        sValue = String.Join("|", aParts, 3, aParts.Length - 4);
        Enum.Parse(typeof(ParamType), aParts[aParts.Length - 1]); // checked only: every kind is an input parameter
        return (ParamDBType)Enum.Parse(typeof(ParamDBType), aParts[1]);
    }

    #endregion
}
