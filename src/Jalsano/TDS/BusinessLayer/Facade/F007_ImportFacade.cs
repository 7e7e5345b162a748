using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Jalsano.Framework;
using Jalsano.TDS.BusinessObjects;
using Jalsano.TDS.DataLayer.DataObjects;

namespace Jalsano.TDS.BusinessLayer.Facade
{
    public class F007_ImportFacade
    {
        public List<CountryCode> GetAllBankCountryCode()
        {
            return DB.ExecuteDataTable("SELECT COUNTRYID, BANKCOUNTRYCODE FROM BANKCOUNTRYCODE ORDER BY BANKCOUNTRYCODE").AsEnumerable()
                .Select(row => new CountryCode { CountryID = row.Field<int>("COUNTRYID"), BankCountryCode = row.Field<string>("BANKCOUNTRYCODE") })
                .ToList();
        }

        public DataTable GetCINTable(string challanIDs)
        {
            throw new NotImplementedException("J9");
        }

        public bool UpdateCINDetails(DataTable challans, string challanIDs)
        {
            throw new NotImplementedException("J9");
        }

        public bool UpdateTDSAmount()
        {
            throw new NotImplementedException("J10");
        }
    }
}
