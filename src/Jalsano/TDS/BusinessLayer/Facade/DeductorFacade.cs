using System;
using System.Collections.Generic;
using System.Data;
using Jalsano.Framework;
using Jalsano.TDS.BusinessObjects;
using Jalsano.TDS.DataLayer.DataObjects;

namespace Jalsano.TDS.BusinessLayer.Facade
{
    public class DeductorFacade
    {
        public int GetDeductorState(int branchID)
        {
            throw new NotImplementedException("J2");
        }

        public int GetDeductorCount(int branchID, int quarter, bool isTDSDeductor)
        {
            throw new NotImplementedException("J2");
        }

        public int GetDeductorCount(int branchID, bool isInterest)
        {
            throw new NotImplementedException("J2");
        }
    }
}
