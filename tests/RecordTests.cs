using System;
using System.Collections;
using System.IO;
using System.Runtime.Serialization.Formatters.Binary;
using PurchaseTransaction;
using Xunit;

namespace Tests
{
    public class RecordTests
    {
        /// <summary>
        /// Writes the object with BinaryFormatter and reads a fresh copy back from the same stream.
        /// </summary>
        internal static object roundTrip(object o)
        {
            MemoryStream stream = new MemoryStream();
            new BinaryFormatter().Serialize(stream, o);
            // Without rewinding, Deserialize would start at the end of the written data.
            stream.Position = 0;
            return new BinaryFormatter().Deserialize(stream);
        }

        [Fact]
        public void PTransactionKeepsEveryFieldThroughSaveAndRestore()
        {
            PTransaction p = new PTransaction();
            p.TransactionID = 7;
            // The time has seconds, so a restore that kept only the date would fail.
            p.TransactionDate = new DateTime(2026, 3, 4, 5, 6, 7);
            p.RecordCurrecy = "GBP";
            p.DisplayCurrency = "EUR";
            p.ConversionRate = 1.17;
            p.VSSoftwareQty = 1;
            p.PlugInQty = 2;
            p.DedicatedServerQty = 3;
            p.AlertCreditQty = 4;
            p.SoftwareRenewalQty = 5;
            p.VSSoftwareValue = 10.5;
            p.PlugInValue = 20.5;
            p.DedicatedServerValue = 30.5;
            p.AlertCreditValue = 40.5;
            p.SoftwareRenewalValue = 50.5;
            p.TransactionProvider = "card";

            PTransaction r = (PTransaction)roundTrip(p);

            // Boxed values compare by type too, so each literal must have its property's type: 1
            // and 1.0 are not equal.
            Assert.Equal(new object[] { 7, p.TransactionDate, "GBP", "EUR", 1.17, 1, 2, 3, 4, 5, 10.5, 20.5, 30.5, 40.5, 50.5, "card" },
                new object[] { r.TransactionID, r.TransactionDate, r.RecordCurrecy, r.DisplayCurrency, r.ConversionRate, r.VSSoftwareQty, r.PlugInQty,
                    r.DedicatedServerQty, r.AlertCreditQty, r.SoftwareRenewalQty, r.VSSoftwareValue, r.PlugInValue, r.DedicatedServerValue,
                    r.AlertCreditValue, r.SoftwareRenewalValue, r.TransactionProvider });
        }

        [Fact]
        public void TransactionsRestoreAndSortByDateOnly()
        {
            Transaction.Transaction late = new Transaction.Transaction();
            late.Date = new DateTime(2026, 5, 1);
            late.Type = "SMS";
            late.Contact = "Ann";
            late.Number = "447700900123";
            late.Amount = 0.5;
            Transaction.Transaction early = new Transaction.Transaction();
            early.Date = new DateTime(2026, 1, 1);
            // The early entry has the larger amount, so a sort by amount would put it last.
            early.Amount = 99;

            Transaction.Transaction r = (Transaction.Transaction)roundTrip(late);
            Assert.Equal(new object[] { late.Date, "SMS", "Ann", "447700900123", 0.5 }, new object[] { r.Date, r.Type, r.Contact, r.Number, r.Amount });

            ArrayList list = new ArrayList(new object[] { late, early });
            list.Sort();
            Assert.Same(early, list[0]);
            Transaction.Transaction sameTime = new Transaction.Transaction();
            sameTime.Date = early.Date;
            sameTime.Amount = 1;
            // Same date with a different amount compares as 0, so only the date orders entries.
            Assert.Equal(0, early.CompareTo(sameTime));
            // Anything that is not a Transaction, null included, throws rather than comparing.
            Assert.Throws<ArgumentException>(() => early.CompareTo("2026-01-01"));
            Assert.Throws<ArgumentException>(() => early.CompareTo(null));
        }
    }
}
