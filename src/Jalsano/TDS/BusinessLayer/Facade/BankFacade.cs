using System;
using System.Collections.Generic;
using System.Data;
using Jalsano.Framework;
using Jalsano.TDS.BusinessObjects;
using Jalsano.TDS.DataLayer.DataObjects;

namespace Jalsano.TDS.BusinessLayer.Facade
{
    public class BankFacade
    {
        public List<Bank> GetBanksDetail()
        {
            throw new NotImplementedException("J9");
        }

        public bool SaveBankDetail(Bank bank)
        {
            throw new NotImplementedException("J9");
        }
    }
}
