/*
 * Wraps SQL Server access together with stateless helpers for date strings, amounts in words and
 * email. The parameterised Execute methods all go through PrepareCommand. It builds a fresh
 * connection from the configured string into the shared _cn field, opens it and binds the command.
 * The caller then runs the command, clears its parameters and closes Con. The single-argument
 * ExecuteDataSet and ExecuteDataTable instead open their own local connection and turn any failure
 * into null, which DoMail depends on to load its mail account.
 */
using System;
using System.Linq;
 using System.Data;
 
 
using System.Data.SqlClient;
using System.Configuration;
using System.Web;


namespace DAL
{
    /// <summary>
    /// One instance holds a single current connection in _cn, and every parameterised Execute call
    /// replaces it, so calls on the same instance have to run one after another.
    /// </summary>
    public class DBManager
    {
        /// <summary>
        /// Read once per instance from the ConnString application setting; a missing key leaves it
        /// null.
        /// </summary>
        private string _sConnectionString = ConfigurationSettings.AppSettings["ConnString"];
        /// <summary>
        /// Null until New runs; afterwards it refers to the most recent connection New created,
        /// which PrepareCommand opens and the Execute methods close.
        /// </summary>
        private SqlConnection _cn;
        private DataSet DS = new DataSet();
        private string[] US = new string[1003];

        private string[] SNu = new string[20];
        private string[] SNt = new string[10];

        /// <summary>
        /// Set by InsertUserTrack to the stored procedure name just before it calls
        /// ExecuteNonQuery.
        /// </summary>
        private string Sql;
         

        /// <summary>
        /// Overwrites _cn with a new, unopened connection; whatever connection it held before is no
        /// longer reachable through Con.
        /// </summary>
        public void New()
        {
            _cn = new System.Data.SqlClient.SqlConnection(_sConnectionString);
        }

        /// <summary>
        /// Returns null until New has been called.
        /// </summary>
        public System.Data.SqlClient.SqlConnection Con
        {
            get { return _cn; }
        }

        public string GetConnectionString
        {
            get { return _sConnectionString; }
        }

        /// <summary>
        /// Does nothing while _cn is still null, that is, before New has run.
        /// </summary>
        public void CloseConnection()
        {
            if (!object.ReferenceEquals(_cn, null))
            {
                _cn.Close();
            }

        }

        /// <summary>
        /// Also does nothing while _cn is null; opening an already open connection throws
        /// InvalidOperationException, which is why PrepareCommand checks State first.
        /// </summary>
        public void OpenConnection()
        {
            if (!object.ReferenceEquals(_cn, null))
            {
                _cn.Open();
            }
        }

        /// <summary>
        /// Adds parameters in array order; a SqlParameter can belong to only one command's
        /// collection at a time, so the Execute methods clear Cmd.Parameters after running to let
        /// callers reuse the same objects.
        /// </summary>
        private void AttachParameters(SqlCommand Cmd, SqlParameter[] Param)
        {
            foreach (SqlParameter parm in Param)
                Cmd.Parameters.Add(parm);
        }


        /// <summary>
        /// Validates the inputs, replaces _cn through New, opens it, then sets the command's
        /// connection, text, type and parameters. Because Con is brand new on every call, the State
        /// check finds it closed and opens it.
        /// </summary>
        private void PrepareCommand(SqlCommand Cmd, CommandType CmdType, string CmdText, params SqlParameter[] Params)
        {

            if ((Cmd == null))
                throw new ArgumentNullException("Cmd");

            // IsNullOrEmpty already covers the zero-length case, so null or empty command text is
            // rejected before any connection is created.
            if ((string.IsNullOrEmpty(CmdText) || CmdText.Length == 0))
                throw new ArgumentNullException("CmdText");

            New();

            if (Con.State != ConnectionState.Open)
                OpenConnection();

            Cmd.Connection = Con;
            Cmd.CommandText = CmdText;
            // A timeout of 0 makes ADO.NET wait indefinitely for the command to finish.
            Cmd.CommandTimeout = 0;
            Cmd.CommandType = CmdType;

            if ((Params != null))
                AttachParameters(Cmd, Params);
        }

        /// <summary>
        /// Passes a null array, which PrepareCommand treats as having no parameters to bind.
        /// </summary>
        public int ExecuteNonQuery(CommandType CmdType, string CmdText)
        {

            return ExecuteNonQuery(CmdType, CmdText, null);

        }

        /// <summary>
        /// Returns the rows-affected count from SqlCommand.ExecuteNonQuery, which is -1 for
        /// statements that report no count.
        /// </summary>
        public int ExecuteNonQuery(CommandType CmdType, string CmdText, params SqlParameter[] Params)
        {
            SqlCommand Cmd = new SqlCommand();
            int Ret = 0;
            Cmd.CommandTimeout = 0;

            PrepareCommand(Cmd, CmdType, CmdText, Params);
            try
            {
                Ret = Cmd.ExecuteNonQuery();
                Cmd.Parameters.Clear();
            }
            finally
            {
                // Closes the connection PrepareCommand just created even when execution throws, so
                // the exception reaches the caller with Con already closed.
                if (Con.State == ConnectionState.Open)
                {
                    Con.Close();
                }
            }
            return Ret;
        }

        public DataSet ExecuteDataSet(CommandType CmdType, string CmdText)
        {
            return ExecuteDataSet(CmdType, CmdText, null);
        }

        /// <summary>
        /// Fills one table per result set the command returns. The connection is closed whether or
        /// not Fill succeeds.
        /// </summary>
        public DataSet ExecuteDataSet(CommandType CmdType, string CmdText, params SqlParameter[] Params)
        {
            try
            {
                SqlCommand Cmd = new SqlCommand();
                SqlDataAdapter Adapter = new SqlDataAdapter(Cmd);
                DataSet DataSet1 = new DataSet();
                Cmd.CommandTimeout = 0;
                PrepareCommand(Cmd, CmdType, CmdText, Params);
                // Fill adds one table per result set, named Table, Table1 and so on in the order
                // the result sets arrive.
                Adapter.Fill(DataSet1);
                Cmd.Parameters.Clear();
                if (Con.State == ConnectionState.Open)
                {
                    Con.Close();
                }
                return DataSet1;
            }
            catch (Exception ex)
            {
                CloseConnection();
                throw ex;
            }
        }

        public DataTable ExecuteDataTable(CommandType CmdType, string CmdText)
        {
            return ExecuteDataTable(CmdType, CmdText, null);

        }

        /// <summary>
        /// Fill(DataTable) loads only the first result set when the command returns several.
        /// </summary>
        public DataTable ExecuteDataTable(CommandType CmdType, string CmdText, params SqlParameter[] Params)
        {
            try
            {
                SqlCommand Cmd = new SqlCommand();

                SqlDataAdapter Adapter = new SqlDataAdapter(Cmd);
                DataTable DataTable = new DataTable();
                Cmd.CommandTimeout = 0;

                PrepareCommand(Cmd, CmdType, CmdText, Params);
                Adapter.Fill(DataTable);
                Cmd.Parameters.Clear();
                if (Con.State == ConnectionState.Open)
                {
                    Con.Close();
                }
                return DataTable;
            }
            catch (Exception ex)
            {
                // Closes the current connection before rethrowing, so a failed Fill does not leave
                // Con open.
                CloseConnection();
                throw ex;
            }
        }

        /// <summary>
        /// Splits on '/' or '-' into first, second and third fields. When both separators appear,
        /// the '-' split runs last and wins. A year below 100 gets a leading 20. When the second
        /// field exceeds 12 it returns year-first-second, otherwise year-second-first, so
        /// "03/25/24" gives "2024-03-25" and "05/04/2024" gives "2024-04-05". Input with neither
        /// separator leaves yy empty, and Convert.ToDecimal then throws FormatException.
        /// </summary>
        public string DateConvert(string FormatDate)
        {

            string ch1;
            string mm = "";
            string dd = "";
            string yy = "";
            ch1 = FormatDate;
            if (ch1.Contains("/"))
            {
                string[] dt1;
                dt1 = ch1.Split('/');
                mm = dt1[0];
                dd = dt1[1];
                yy = dt1[2];
            }
            if (ch1.Contains("-"))
            {
                string[] dt2;
                dt2 = ch1.Split('-');
                mm = dt2[0];
                dd = dt2[1];
                yy = dt2[2];
            }
            if (Convert.ToDecimal(yy) < 100)
            {
                yy = "20" + yy;
            }
            if (Convert.ToInt16(dd) > 12)
            {
                ch1 = yy + "-" + mm + "-" + dd;
            }
            else
            {
                ch1 = yy + "-" + dd + "-" + mm;
            }
            return ch1;
        }

        /// <summary>
        /// Adds one to the first field only, parsing it as Int16 so leading zeros are dropped. It
        /// widens a two-digit year as DateConvert does and returns first/second/year, so "03-15-24"
        /// gives "4/15/2024".
        /// </summary>
        public string DayAdd(string FormatDate)
        {

            string ch1;
            string mm = "";
            string dd = "";
            string yy = "";
            ch1 = FormatDate;
            if (ch1.Contains("/"))
            {
                string[] dt1;
                dt1 = ch1.Split('/');
                mm = Convert.ToString(Convert.ToInt16(dt1[0]) + 1);
                dd = dt1[1];
                yy = dt1[2];
            }
            if (ch1.Contains("-"))
            {
                string[] dt2;
                dt2 = ch1.Split('-');
                mm = Convert.ToString(Convert.ToInt16(dt2[0]) + 1);
                dd = dt2[1];
                yy = dt2[2];
            }
            if (Convert.ToDecimal(yy) < 100)
            {
                yy = "20" + yy;
            }
            if (Convert.ToInt16(dd) > 12)
            {
                ch1 = mm + "/" + dd + "/" + yy;
            }
            else
            {
                ch1 = mm + "/" + dd + "/" + yy;
            }
            return ch1;
        }

        /// <summary>
        /// Swaps the first two '/'-separated fields and keeps the third, so "25/03/2024" becomes
        /// "03/25/2024"; fields after the third are dropped, and fewer than three fields throw
        /// IndexOutOfRangeException.
        /// </summary>
        public string DateConvertMDY(string FormatDate)
        {
            string[] dt1;
            dt1 = FormatDate.Split('/');
            string dd = dt1[0];
            string mm = dt1[1];
            string yy = dt1[2];
            string ch1 = mm + "/" + dd + "/" + yy;
            return ch1;
        }

        /// <summary>
        /// Keeps the field order and only changes the separator to '/', so "25-03-2024" becomes
        /// "25/03/2024"; input with neither separator returns "//".
        /// </summary>
        public string DateConvertDMY(string FormatDate)
        {

            string ch1;
            string mm = "";
            string dd = "";
            string yy = "";
            ch1 = FormatDate;
            if (ch1.Contains("/"))
            {
                string[] dt1;
                dt1 = ch1.Split('/');
                mm = dt1[0];
                dd = dt1[1];
                yy = dt1[2];
            }
            if (ch1.Contains("-"))
            {
                string[] dt2;
                dt2 = ch1.Split('-');
                mm = dt2[0];
                dd = dt2[1];
                yy = dt2[2];
            }
            ch1 = mm + "/" + dd + "/" + yy;
            return ch1;
        }

        /// <summary>
        /// Whole days come from the TimeSpan text before the '.', e.g. 3 days 4 hours gives
        /// "3.04:00:00", which yields 3. A span under one day has no '.' before its first ':', even
        /// with fractional seconds such as "05:00:00.5000000", and yields 0.
        /// </summary>
        public decimal DateDiff(System.DateTime FD, System.DateTime TD)
        {
            string ch1;
            decimal d1;
            ch1 = Convert.ToString(TD.Subtract(FD));
            d1 = 0;
            // A negative span keeps its sign, so a TD three days four hours before FD formats as
            // "-3.04:00:00" and returns -3.
            if (ch1.Split(':')[0].Contains("."))
            {
                d1 = Convert.ToDecimal(ch1.Split('.')[0]);
            }
            else
            {
                d1 = 0;
            }
            return d1;
        }

        /// <summary>
        /// Returns 1 only when VDate parses to a later moment than FDate, and 0 when it is equal or
        /// earlier. Convert.ToDateTime parses with the current culture, so "03/04/2024" may mean
        /// March or April depending on it.
        /// </summary>
        public int CompareDate(string FDate, string VDate)
        {
            int V = 0;

            DateTime MadeDates = Convert.ToDateTime(FDate);
            int Val = DateTime.Compare(Convert.ToDateTime(VDate), MadeDates);
            if (Val < 0)
            {
                V = 0;
            }
            else if (Val == 0)
            {
                V = 0;
            }
            else if (Val > 0)
            {
                V = 1;
            }
            if (V == 1)
            {
                return 1;
            }
            else
            {
                return 0;
            }
        }

        /// <summary>
        /// Gives the same 0/1 result as CompareDate with the roles turned: 1 only when TDate is
        /// strictly later than VDate.
        /// </summary>
        public int CompareDateToD(string TDate, string VDate)
        {
            int V = 0;

            DateTime Dates = Convert.ToDateTime(TDate);
            DateTime MadeDates = Convert.ToDateTime(VDate);
            int Val = DateTime.Compare(Dates, MadeDates);
            if (Val < 0)
            {
                V = 0;
            }
            else if (Val == 0)
            {
                V = 0;
            }
            else if (Val > 0)
            {
                V = 1;
            }
            if (V == 1)
            {
                return 1;
            }
            else
            {
                return 0;
            }
        }

        /// <summary>
        /// Left-pads PC with fixChar once per missing character, so ("42", 5, "0") gives "00042". A
        /// longer fixChar overshoots, so ("7", 3, "ab") gives "abab7". A code already at or over
        /// lenth comes back unchanged, and a null PC throws inside the try and yields an empty
        /// string.
        /// </summary>
        public string GenFixDegCode(string PC, int lenth, string fixChar)
        {
            try
            {
                string str = "";
                string str2 = "";
                if (PC.Length < lenth)
                {
                    for (int i = 0; i < (lenth - PC.Length); i++)
                    {
                        str2 = str2 + fixChar;
                    }
                    str = str2 + PC;
                }
                else
                {
                    str = PC;
                }
                return str;

            }

            catch
            {
                return "";
            }
        }

        /// <summary>
        /// Sends one HTML message to a fixed support address over SMTP on port 587 with SSL. User
        /// becomes the subject, and the form, function and error text are inserted into the body as
        /// given. It never throws: success returns "Yes" and any failure returns the exception
        /// message, so callers must compare the result with "Yes".
        /// </summary>
        public string ErrorMail(string ErrMsg, string User, string FormName, string FunctionName, string APPName)
        {
            try
            {
                string fromAddress = "error-reports@mailer.example";
                string appPassword = "<SMTP_APP_PASSWORD>";

                System.Net.NetworkCredential basicCredential1 = new System.Net.NetworkCredential(fromAddress, appPassword);
                System.Net.Mail.MailMessage objEmail = new System.Net.Mail.MailMessage();
                System.Net.Mail.SmtpClient objSMTP = new System.Net.Mail.SmtpClient("smtp.gmail.com", 587);

                objEmail.From = new System.Net.Mail.MailAddress(fromAddress);
                objEmail.To.Add(new System.Net.Mail.MailAddress("support@helpdesk.example")); // to address is a registered one or valid one
                objEmail.Subject = User; 

                objEmail.Body = "<b> From = </b>" + FormName + " <br><b> Function Name = </b>" + FunctionName + " <br><b> Error messag = </b>" + ErrMsg ;
                objEmail.IsBodyHtml = true ;

                //Logon  
                objSMTP.EnableSsl = true;
                objSMTP.UseDefaultCredentials = false;
                objSMTP.Credentials = basicCredential1;

                //Send 
                objSMTP.Send(objEmail);

                return "Yes";


            }
            catch (Exception Ex)
            {
                return Ex.Message;
            }
        }

        /// <summary>
        /// Spells an amount using Indian numbering groups. The integer part is reformatted through
        /// Int64, kept to its last 11 digits or zero-padded to 11, then sliced as 2-2-2-2-1-2
        /// digits for Arab, Crore, Lac, Thousand, Hundred and units. A group equal to zero adds no
        /// words.
        /// </summary>
        public string GetNoInWords(string d)
        {
            string Number = "";
            string P, C, L, T, H, W;
            // A non-numeric integer part throws FormatException, and one beyond the Int64 range
            // throws OverflowException.
            string V = Convert.ToString(Convert.ToInt64(d.Split('.')[0]));
            if (V.Length > 11)
            {
                // Only the rightmost 11 digits survive, so "123456789012" is spelled as
                // 23456789012.
                V = V.Substring(V.Length - 11, 11);
            }
            if (V.Length < 11)
            {
                V = V.PadLeft(11, '0');
            }
            // For "1234567.89", V is "00001234567", so the groups are 00, 00, 12, 34, 5 and 67.
            // The result is "twelve Lacs thirty four Thousands five Hundreds sixty seven  and
            // eighty nine Paises only", with two spaces before "and".
            string A = V.Substring(0, 2);
            C = V.Substring(2, 2);
            L = V.Substring(4, 2);
            T = V.Substring(6, 2);
            H = V.Substring(8, 1);
            W = V.Substring(9, 2);
            if (d.Contains("."))
            {
                // Only the first two fraction digits are used, so "10.50" adds "fifty Paises", and a
                // single digit is padded to two, so "10.5" adds "fifty Paises" too.
                P = d.Substring(d.IndexOf('.') + 1).PadRight(2, '0');
            }
            else
            {
                // With no decimal point P is "0", which is below 1, so no paise clause is added
                // and the text ends straight in "only".
                P = "0";
            }
            if (P.Length > 2)
            {
                P = P.Substring(0, 2);
            }
            int Val;
            Val = Convert.ToInt16(A);
            if (Val > 0)
            {
                // Val > 1 picks the plural, so a group of 1 gives "one Arab " and 2 gives "two
                // Arabs ".
                Number += GetDigitInWords(Val) + (Val > 1 ? " Arabs " : " Arab ");
            }
            Val = Convert.ToInt16(C);
            if (Val > 0)
            {
                Number += GetDigitInWords(Val) + (Val > 1 ? " Crores " : " Crore ");
            }
            Val = Convert.ToInt16(L);
            if (Val > 0)
            {
                Number += GetDigitInWords(Val) + (Val > 1 ? " Lacs " : " Lac ");
            }
            Val = Convert.ToInt16(T);
            if (Val > 0)
            {
                Number += GetDigitInWords(Val) + (Val > 1 ? " Thousands " : " Thousand ");
            }
            Val = Convert.ToInt16(H);
            if (Val > 0)
            {
                Number += GetDigitInWords(Val) + (Val > 1 ? " Hundreds " : " Hundred ");
            }
            Val = Convert.ToInt16(W);
            if (Val > 0)
            {
                Number += GetDigitInWords(Val) + " ";
            }
            Val = Convert.ToInt16(P);
            if (Val > 0)
            {
                Number += " and " + GetDigitInWords(Val) + (Val > 1 ? " Paises " : " Paise ");
            }
            Number += "only";
            return Number;
        }

        /// <summary>
        /// Returns words for 1 to 99. Zero or negative input gives an empty string. Larger input is
        /// cut to its last two digits, so 123 gives "twenty three" and 100 gives an empty string.
        /// </summary>
        public string GetDigitInWords(int i)
        {
            if ((i < 1))
            {
                return "";
            }
            string Word = "";
            if (i.ToString().Length > 2)
                i = Convert.ToInt32(i.ToString().Substring(i.ToString().Length - 2, 2));

            string[] arrDigit = new string[] { "", "one", "two", "three", "four", "five", "six", "seven", "eight", "nine", "ten", "eleven", "twelve", "thirteen", "fourteen", "fifteen", "sixteen", "seventeen", "eighteen", "nineteen" };

            string[] arrTens = new string[] { "", "", "twenty", "thirty", "forty", "fifty", "sixty", "seventy", "eighty", "ninety" };


            // Below 20 the word comes straight from arrDigit. Otherwise the tens digit indexes
            // arrTens and the units digit arrDigit, so 45 gives "forty five" and 20 gives "twenty
            // " with a trailing space from the empty units entry.
            if (i < 20)
            {
                Word = arrDigit[i];
            }
            else
            {
                string X = i.ToString().Substring(0, 1);
                Word = arrTens[Convert.ToInt32(X)];
                string Y = i.ToString().Substring(1, 1);
                Word = Word + " " + arrDigit[Convert.ToInt32(Y)];
            }
            return Word;
        }

        /// <summary>
        /// Replaces the 'T' between date and time with a space, so "2024-03-25T10:30:00" gives
        /// "2024-03-25 10:30:00". Input without '/' or '-' returns a single space, and a separator
        /// with no 'T' throws IndexOutOfRangeException on the second field.
        /// </summary>
        public string DateConvertMDYhhmm(string FormatDate)
        {

            string ch1;
            string mm = "";
            string dd = "";
            ch1 = FormatDate;
            if (ch1.Contains("/"))
            {
                string[] dt1;
                dt1 = ch1.Split('T');
                mm = dt1[0];
                dd = dt1[1];

            }
            if (ch1.Contains("-"))
            {
                string[] dt2;
                dt2 = ch1.Split('T');
                mm = dt2[0];
                dd = dt2[1];

            }
            ch1 = mm + " " + dd ;
            return ch1;
        }

        /// <summary>
        /// Records one user operation through the stored procedure named in Sql, passing seven
        /// input values plus an Int output parameter. It goes through ExecuteNonQuery, so the
        /// connection is opened and closed within this call.
        /// </summary>
        public void InsertUserTrack(int COMPANYID, int UserId, string LogName, string Mod, string Obj, string Operation, string Descr)
        {
            try
            {

                Sql = "RTO_UserOPTrack_Epsilon";
                SqlParameter[] parameters = new SqlParameter[8];
                parameters[0] = new SqlParameter("@COMPANYID", COMPANYID);
                parameters[1] = new SqlParameter("@UserId", UserId);
                parameters[2] = new SqlParameter("@LogName", LogName);
                parameters[3] = new SqlParameter("@Mod", Mod);
                parameters[4] = new SqlParameter("@Obj", Obj);
                parameters[5] = new SqlParameter("@Operation", Operation);
                parameters[6] = new SqlParameter("@Descr", Descr);
                
                parameters[7] = new SqlParameter("ReturnValue", SqlDbType.Int);
                parameters[7].Direction = ParameterDirection.Output;
                ExecuteNonQuery(CommandType.StoredProcedure, Sql, parameters);
            }
            catch (SqlException)
            {
                throw ;
            }
           

        }

        /// <summary>
        /// Opens its own connection from the ConnString setting instead of _cn, so the shared
        /// connection is untouched; CmdText runs as plain SQL text with the default timeout. Any
        /// failure, including bad SQL, returns null instead of throwing, and the finally closes the
        /// connection in every case.
        /// </summary>
        public DataSet ExecuteDataSet(string CmdText)
        { 
            SqlConnection SqlConn = new SqlConnection(ConfigurationSettings.AppSettings["ConnString"]);
            SqlCommand SqlComm = new SqlCommand(CmdText, SqlConn);
            SqlDataAdapter SqlAdap	 = new SqlDataAdapter();
            DataSet DS = new DataSet();
            try
            {
                SqlConn.Open();
                SqlAdap.SelectCommand = SqlComm;
                SqlAdap.Fill(DS);
                return DS;
            }
            catch (Exception)
            {
                return null;
            }
            finally
            {
                SqlConn.Close();
            }
        }

        /// <summary>
        /// Follows the same pattern as the one-argument ExecuteDataSet but fills a single
        /// DataTable; callers must check for null, since every exception becomes a null result.
        /// </summary>
        public DataTable ExecuteDataTable(string CmdText)
        {
            SqlConnection SqlConn = new SqlConnection(ConfigurationSettings.AppSettings["ConnString"]);
            SqlCommand SqlComm = new SqlCommand(CmdText, SqlConn);
            SqlDataAdapter SqlAdap = new SqlDataAdapter();
            DataTable DT = new DataTable();
            try
            {
                SqlConn.Open();
                SqlAdap.SelectCommand = SqlComm;
                SqlAdap.Fill(DT);
                return DT;
            }
            catch (Exception)
            {
                return null;
            }
            finally
            {
                SqlConn.Close();
            }
        }

        /// <summary>
        /// Loads the sender account from the first row of the Parameter table, first column as
        /// address and second as password, then sends Msg as HTML to ToMailAdd over SMTP on port
        /// 587 with SSL.
        /// </summary>
        public string DoMail(string Msg, string Subject, string ToMailAdd)
        {

            try
            {
                DataTable DT = new DataTable();
                string fromAddress = "";
                string appPassword = "";
                // ExecuteDataTable(string) returns null when the query fails; the Rows access then
                // throws, and the catch turns that into the returned exception message.
                DT = ExecuteDataTable("select usern,pwd from Parameter");
                if (DT.Rows.Count > 0)
                {
                    fromAddress = DT.Rows[0][0].ToString();
                    appPassword = DT.Rows[0][1].ToString();
                    System.Net.NetworkCredential basicCredential1 = new System.Net.NetworkCredential(fromAddress, appPassword);
                    System.Net.Mail.MailMessage objEmail = new System.Net.Mail.MailMessage();
                    System.Net.Mail.SmtpClient objSMTP = new System.Net.Mail.SmtpClient("smtp.gmail.com", 587);

                    objEmail.From = new System.Net.Mail.MailAddress(fromAddress);
                    objEmail.To.Add(new System.Net.Mail.MailAddress(ToMailAdd)); // to address is a registered one or valid one
                    objEmail.Subject = Subject;
                    objEmail.Body = Msg;
                    objEmail.IsBodyHtml = true;

                    //Logon  
                    objSMTP.EnableSsl = true;
                    objSMTP.UseDefaultCredentials = false;
                    objSMTP.Credentials = basicCredential1;

                    //Send 
                    objSMTP.Send(objEmail);

                    // The returned string is the only outcome signal: this success text (with no
                    // space after "to"), "Mail Address Not found" when the table has no rows, or
                    // an exception message.
                    return "Mail Send to" + ToMailAdd + " Successfully";
                }
                else
                {
                    return "Mail Address Not found";
                }



            }
            catch (Exception Ex)
            {
                return Ex.Message;
            }
        }

    }
}
