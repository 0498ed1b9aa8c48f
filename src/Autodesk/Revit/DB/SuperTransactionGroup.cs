/*
 * Wraps a TransactionGroup and a Transaction on one document. Every call tries the group first and
 * falls back to the plain Transaction when the group call throws. Start decides which of the two
 * is live. Later Commit and RollBack calls find the group unstarted and reach the Transaction
 * through the same fallback.
 */
using System;

namespace Autodesk.Revit.DB
{
    /// <summary>
    /// SuperTransactionGroup
    /// </summary>
    public class SuperTransactionGroup : IDisposable
    {
        private readonly Document document;
        private readonly TransactionGroup transactionGroup;
        private readonly Transaction transaction;
        public SuperTransactionGroup(Document document)
        {
            this.document = document;
            transactionGroup = new TransactionGroup(document);
            transaction = new Transaction(document);
        }

        /// <summary>Dispose</summary>
        public void Dispose()
        {
            // Disposing rolls back whichever of the two is still open.
            transactionGroup.Dispose();
            transaction.Dispose();
        }

        /// <summary>Commit</summary>
        internal void Commit()
        {
            try
            {
                transactionGroup.Commit();
                return;
            }
            catch { }
            transaction.Commit();
        }

        /// <summary>Commit</summary>
        internal void Commit(FailureHandlingOptions options)
        {
            try
            {
                // A group commit takes no options, so the options take effect only when Start fell
                // back to the Transaction.
                transactionGroup.Commit();
                return;
            }
            catch { }
            transaction.Commit(options);
        }

        /// <summary>RollBack</summary>
        internal void RollBack()
        {
            try
            {
                transactionGroup.RollBack();
                return;
            }
            catch { }
            transaction.RollBack();
        }

        /// <summary>RollBack</summary>
        internal void RollBack(FailureHandlingOptions options)
        {
            try
            {
                // Rolls back the group if it is open; otherwise the Transaction, with the given
                // options.
                transactionGroup.RollBack();
                return;
            }
            catch { }
            transaction.RollBack(options);
        }

        /// <summary>Start</summary>
        internal void Start(string name)
        {
            try
            {
                // If the group's Start throws, the plain Transaction is started under the same
                // name instead and holds the changes directly.
                transactionGroup.Start(name);
                return;
            }
            catch { }
            transaction.Start(name);
        }
    }
}
