/*
 * Wraps a Transaction and a SubTransaction on one document. Each call tries the Transaction first
 * and falls back to the SubTransaction when that call throws. This lets the same code run on its
 * own or inside a transaction that is already open, since Start, Commit and RollBack all follow
 * the same fallback path.
 */
using System;

namespace Autodesk.Revit.DB
{
    /// <summary>
    /// SuperTransaction
    /// </summary>
    public class SuperTransaction : IDisposable
    {
        private readonly Document document;
        private readonly Transaction transaction;
        private readonly SubTransaction subTransaction;
        public SuperTransaction(Document document)
        {
            this.document = document;
            transaction = new Transaction(document);
            subTransaction = new SubTransaction(document);
        }

        /// <summary>Dispose</summary>
        public void Dispose()
        {
            // Disposes both; Revit rolls back a transaction that is disposed while still open.
            transaction.Dispose();
            subTransaction.Dispose();
        }

        /// <summary>Commit</summary>
        internal void Commit()
        {
            try
            {
                // When Start took the fallback path, the Transaction was never started, so its
                // Commit throws and the SubTransaction is committed.
                transaction.Commit();
                return;
            }
            catch { }
            subTransaction.Commit();
        }

        /// <summary>Commit</summary>
        internal void Commit(FailureHandlingOptions options)
        {
            try
            {
                // Same fallback as Commit(); the options apply only when the Transaction itself
                // was started.
                transaction.Commit(options);
                return;
            }
            catch { }
            subTransaction.Commit();
        }

        /// <summary>RollBack</summary>
        internal void RollBack()
        {
            try
            {
                // Mirrors Commit: rolls back whichever of the two was started.
                transaction.RollBack();
                return;
            }
            catch { }
            subTransaction.RollBack();
        }

        /// <summary>RollBack</summary>
        internal void RollBack(FailureHandlingOptions options)
        {
            try
            {
                transaction.RollBack(options);
                return;
            }
            catch { }
            subTransaction.RollBack();
        }

        /// <summary>Start</summary>
        internal void Start(string name)
        {
            try
            {
                // Revit refuses a second open Transaction, so inside an outer one this throws and
                // a SubTransaction starts instead; the SubTransaction relies on that outer
                // transaction.
                transaction.Start(name);
                return;
            }
            catch { }
            subTransaction.Start();
        }
    }
}
