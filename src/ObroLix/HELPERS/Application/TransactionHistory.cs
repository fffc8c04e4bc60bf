/*
 * Process-wide log of transactions. SetPreviousTransaction appends each transaction and keeps the
 * latest as PreviousTransactionData. While tracking is on, it also adds that transaction's added
 * and modified ids to AddedOrModifiedIds without duplicates.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace ObroLix.HELPERS.Application
{
    internal class TransactionHistory
    {
        private bool _trackAddedOrModifiedIds;

        private static readonly TransactionHistory _instance = new TransactionHistory();

        public TransactionData PreviousTransactionData { get; private set; }

        private List<TransactionData> _transactionDatas { get; set; }

        public Boolean TrackAddedOrModifiedIds
        {
            get
            {
                return _trackAddedOrModifiedIds;
            }

            // Any assignment clears the collected ids, even one that sets the same value, so
            // turning tracking on starts with an empty list.
            set
            {
                _trackAddedOrModifiedIds = value;
                AddedOrModifiedIds.Clear( );
            }
        }

        public List<String> AddedOrModifiedIds { get; private set; }

        #region Static properties
        public static TransactionHistory Instance
        {
            get
            {
                return _instance;
            }
        }
        #endregion

        private TransactionHistory()
        {
            _transactionDatas = new List<TransactionData>( );
            AddedOrModifiedIds = new List<String>( );
        }

        public void SetPreviousTransaction( TransactionData transactionData )
        {
            _transactionDatas.Add( transactionData );

            PreviousTransactionData = transactionData;

            if( TrackAddedOrModifiedIds )
            {
                AddedOrModifiedIds.AddRange( transactionData.AddedUniqueIdElementInfos );
                AddedOrModifiedIds.AddRange( transactionData.ModifiedUniqueIdElementInfos );

                // Distinct keeps first-seen order. With a and b collected, a transaction that adds
                // b and modifies c gives a, b, c. A new list replaces the old one, so a reference
                // taken earlier does not see the change.
                AddedOrModifiedIds = AddedOrModifiedIds.Distinct().ToList();
            }
        }

    }
}
