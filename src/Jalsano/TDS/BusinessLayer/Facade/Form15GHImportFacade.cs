using System;
using System.Collections.Generic;
using System.Data;
using Jalsano.Framework;
using Jalsano.TDS.BusinessObjects;
using Jalsano.TDS.DataLayer.DataObjects;

namespace Jalsano.TDS.BusinessLayer.Facade
{
    public class Form15GHImportFacade
    {
        public Dictionary<string, string> GetAllPan()
        {
            throw new NotImplementedException("J7");
        }

        public DataTable GetDetailIDBasedonDeducteeID(string deducteeIDs, int quarter, int formType)
        {
            throw new NotImplementedException("J7");
        }

        public DataTable GetSectionIDBasedonSectionName(string sectionNames)
        {
            throw new NotImplementedException("J7");
        }

        public bool UpdateTotalNoOfForm(DateTime createdDate, int formType)
        {
            throw new NotImplementedException("J7");
        }

        public bool UpdateAmtToIncomeAmt(DateTime createdDate, int formType)
        {
            throw new NotImplementedException("J7");
        }

        public DataTable GetExistingDeductees(string branchCodes, string referenceNos)
        {
            throw new NotImplementedException("J7");
        }

        public bool UpdateExistingDeductees(DataTable deductees, DataTable existingDeductees)
        {
            throw new NotImplementedException("J7");
        }
    }
}
