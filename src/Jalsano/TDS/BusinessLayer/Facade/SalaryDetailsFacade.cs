using System;
using System.Collections.Generic;
using System.Data;
using Jalsano.Framework;
using Jalsano.TDS.BusinessObjects;
using Jalsano.TDS.DataLayer.DataObjects;

namespace Jalsano.TDS.BusinessLayer.Facade
{
    public class SalaryDetailsFacade
    {
        public List<SalarySection> GetSalarySections()
        {
            throw new NotImplementedException("J10");
        }

        public Deduction GetTDSDetails(int deducteeID, int formID, bool isAuditTrial)
        {
            throw new NotImplementedException("J10");
        }
    }
}
