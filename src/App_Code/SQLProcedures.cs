using System;
using System.Data;
using System.Data.SqlClient;

/// <summary>
/// Runs stored procedures on the default connection from the pages' parallel arrays of parameter
/// names (without "@"), type codes and values (all strings). The arrays are fixed-size (often 20);
/// slots without a name are skipped. Type codes: V varchar, C char, I int, D date, DE decimal.
/// </summary>
public static class SQLProcedures
{
    #region Procedures

    /// <summary>Runs the procedure with an output parameter; every result set, and the output value ("" for NULL).</summary>
    public static DataSet SelectProcedureArrDS(string sProcedure, string[] aNames, string sOutputName, string[] aTypes, string sOutputType, string[] aValues, out string sOutputValue)
    {
        SqlCommand oCommand = ProcedureCommand(sProcedure, aNames, aTypes, aValues);
        SqlParameter oOutput = NewParameter(sOutputName, SqlType(sOutputType), null);
        oOutput.Direction = ParameterDirection.Output;
        oOutput.Size = 8000;
        oCommand.Parameters.Add(oOutput);
        DataSet dsResult = new DBEngine(null).FillDataSet(oCommand);
        sOutputValue = Convert.ToString(oOutput.Value);
        return dsResult;
    }

    /// <summary>Runs the procedure; every result set.</summary>
    public static DataSet SelectProcedureArrDS(string sProcedure, string[] aNames, string[] aTypes, string[] aValues)
    {
        return new DBEngine(null).FillDataSet(ProcedureCommand(sProcedure, aNames, aTypes, aValues));
    }

    /// <summary>Runs the procedure; its first result set (empty when it returns none).</summary>
    public static DataTable SelectProcedureArr(string sProcedure, string[] aNames, string[] aTypes, string[] aValues)
    {
        return new DBEngine(null).FillTable(ProcedureCommand(sProcedure, aNames, aTypes, aValues));
    }

    #endregion

    #region Parameters

    private static SqlCommand ProcedureCommand(string sProcedure, string[] aNames, string[] aTypes, string[] aValues)
    {
        SqlCommand oCommand = new SqlCommand(sProcedure);
        oCommand.CommandType = CommandType.StoredProcedure;
        for (int i = 0; i < aNames.Length; i++)
        {
            if (!String.IsNullOrEmpty(aNames[i]))
            {
                oCommand.Parameters.Add(NewParameter(aNames[i], SqlType(aTypes[i]), aValues[i]));
            }
        }
        return oCommand;
    }

    private static SqlDbType SqlType(string sTypeCode)
    {
        switch (sTypeCode)
        {
            case "I": return SqlDbType.Int;
            case "C": return SqlDbType.Char;
            case "D": return SqlDbType.DateTime;
            case "DE": return SqlDbType.Decimal;
            default: return SqlDbType.VarChar;
        }
    }

    /// <summary>
    /// A typed input parameter from a text value: "@" is added to the name when missing; a null
    /// value, or an empty one for a number or date, is NULL; dates are read in the current culture.
    /// </summary>
    internal static SqlParameter NewParameter(string sName, SqlDbType eType, string sValue)
    {
        SqlParameter oParameter = new SqlParameter(sName.StartsWith("@") ? sName : "@" + sName, eType);
        bool bText = eType == SqlDbType.VarChar || eType == SqlDbType.NVarChar || eType == SqlDbType.Char;
        if (sValue == null || (!bText && sValue.Trim().Length == 0))
        {
            oParameter.Value = DBNull.Value;
        }
        else if (eType == SqlDbType.Int)
        {
            oParameter.Value = Int32.Parse(sValue.Trim());
        }
        else if (eType == SqlDbType.DateTime)
        {
            oParameter.Value = Convert.ToDateTime(sValue.Trim());
        }
        else if (eType == SqlDbType.Decimal)
        {
            decimal dValue = Decimal.Parse(sValue.Trim());
            oParameter.Value = dValue;
            oParameter.Precision = 28;
            oParameter.Scale = (byte)((Decimal.GetBits(dValue)[3] >> 16) & 0xFF);
        }
        else
        {
            oParameter.Value = sValue;
        }
        return oParameter;
    }

    #endregion
}
