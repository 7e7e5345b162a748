using System;
using System.Collections.Generic;
using System.Data;
using Jalsano.Framework;
using Jalsano.TDS.BusinessObjects;
using Jalsano.TDS.DataLayer.DataObjects;

namespace Jalsano.TDS.BusinessLayer.Facade
{
    public class ImportFVUFacade
    {
        public DataTable GetDeducteeDetail(int deducteeID, bool isNonEmployee, bool withSalary, string branchIDs)
        {
            throw new NotImplementedException("J10");
        }
    }
}
