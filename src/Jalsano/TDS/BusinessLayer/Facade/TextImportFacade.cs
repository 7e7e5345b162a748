using System;
using System.Collections.Generic;
using System.Data;
using Jalsano.Framework;
using Jalsano.TDS.BusinessObjects;
using Jalsano.TDS.DataLayer.DataObjects;

namespace Jalsano.TDS.BusinessLayer.Facade
{
    public class TextImportFacade
    {
        public bool ImportParkedAmountCB(List<ParkedAmount> parkedAmounts)
        {
            throw new NotImplementedException("J8");
        }
    }
}
