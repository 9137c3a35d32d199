using FCMWebService.Model;
using System;
using System.Linq;
using System.Security.Cryptography;
using System.ServiceModel;
using System.Text;

namespace FCMWebService
{
    public class Service1 : IService1
    {
        /// <summary>
        /// These three values are the statuses CheckCredit returns and Credit compares against, so
        /// changing one changes both sides.
        /// </summary>
        public string NapThemTien = "Nap Them Tien";
        public string TaiKhoanMoi = "TaiKhoanMoi";
        public string LuotMoi = "LuotMoi"; 

        public string CheckLogin(string username, string password)
        {
            DataClasses1DataContext db = new DataClasses1DataContext();
            // SingleOrDefault throws if more than one user matches the pair; no match gives null
            // and "false".
            var cashier = db.Users.SingleOrDefault(t => t.Username == username && t.Password == password);

            // Valid credentials alone are not enough: only users whose role is named "Cashier" get
            // "true".
            if (cashier != null && (cashier.Role.RoleName.Equals("Cashier")))
            {
                
                return "true";
            }
            return "false";         
        }

        public string AddNewAccount(string money)
        {
            // Draws IDs until one is not yet used by any card turn; only an unused ID leads to an
            // insert and a return.
            while (true)
            {
                string turnId = CreateID();

                DataClasses1DataContext db = new DataClasses1DataContext();

                var turnInDatabase = db.CardTurns.SingleOrDefault(c => c.CardTurnID == turnId);

                if (turnInDatabase == null)
                {
                    decimal moneyT = decimal.Parse(money);
                    DateTime now = DateTime.Now;
                    // The new turn links to this card through its Card property, so both rows are
                    // submitted together.
                    Card newCard = new Card() { CreatedDate = now, IsFree = false };
                    CardTurn newTurn = new CardTurn() { CardTurnID = turnId, TurnDate = now, Money = moneyT,
                        Card = newCard };
                    // TypeID 1 marks money put in; Refund records TypeID 2.
                    Transaction newTransaction = new Transaction() { TransactionDate = now, TotalMoney = moneyT, CardTurnID = turnId, TypeID = 1 };

                    

                    db.Cards.InsertOnSubmit(newCard);
                    db.CardTurns.InsertOnSubmit(newTurn);
                    db.Transactions.InsertOnSubmit(newTransaction);
                    try
                    {
                        db.SubmitChanges();
                    }
                    catch (Exception e)

                    {
                        Console.WriteLine(e);
                        db.SubmitChanges();
                    }
                    
                    
                    
                    return turnId;
                }
            }
        }

        public string AddNewTurn(string id, string money)
        {
            DataClasses1DataContext db = new DataClasses1DataContext();
            // id must name an existing turn; otherwise oldCardInDatabase is null and reading
            // CardID below throws.
            CardTurn oldCardInDatabase = db.CardTurns.SingleOrDefault(c => c.CardTurnID == id);
            while (true)
            {
                string turnId = CreateID();
              
               
                var turnInDatabase = db.CardTurns.SingleOrDefault(c => c.CardTurnID == turnId);


                if (turnInDatabase == null)
                {

                    DateTime now = DateTime.Now;

                    decimal moneyT = decimal.Parse(money);
                    int cardId = oldCardInDatabase.CardID;
                    Card updateCard = db.Cards.SingleOrDefault(c => c.CardID == cardId);
                    // The card is being reused for a new turn, so it is no longer free and later
                    // credits to it add money.
                    updateCard.IsFree = false;
                    CardTurn newTurn = new CardTurn()
                    {
                        CardTurnID = turnId,
                        TurnDate = now,
                        Money = moneyT,
                        CardID = cardId
                    };


                    db.CardTurns.InsertOnSubmit(newTurn);
                    Transaction newTransaction = new Transaction() { TransactionDate = now, TotalMoney = moneyT, CardTurnID = turnId, TypeID = 1 };
                    db.Transactions.InsertOnSubmit(newTransaction);

                    db.SubmitChanges();
                    return turnId;
                }
            }
        }

     

        public string Credit(string id, string money)
        {
            // The status decides the path: an active card tops up the same turn, a freed card gets
            // a new turn, and an unknown id opens a new account, each under a new ID.
            string status = CheckCredit(id);

            if (status.Equals(NapThemTien))
            { 
                DataClasses1DataContext db = new DataClasses1DataContext();

                DateTime now = DateTime.Now;

                decimal moneyT = decimal.Parse(money);

                Transaction newTransaction = new Transaction() { TransactionDate = now, TotalMoney = moneyT, CardTurnID = id, TypeID = 1 };

                db.Transactions.InsertOnSubmit(newTransaction);

                CardTurn oldCard = db.CardTurns.SingleOrDefault(c => c.CardTurnID == id);

                // The balance is raised in place on the existing turn, alongside a transaction for
                // the same amount.
                oldCard.Money += moneyT;

                db.SubmitChanges();

                return id;
            }
            else if(status.Equals(TaiKhoanMoi))
            {
                return AddNewAccount(money);
            }
            else if(status.Equals(LuotMoi))
            {
                return AddNewTurn(id, money);
            }
            else
                return "Them tien that bai";
        }

        public string CheckCredit(string id)
        {
            DataClasses1DataContext db = new DataClasses1DataContext();
            CardTurn oldCard = db.CardTurns.SingleOrDefault(c => c.CardTurnID == id);

            // Card.IsFree is set by Refund, so a refunded turn gets LuotMoi instead of a top-up.
            if(oldCard != null && !oldCard.Card.IsFree)
            {
                return NapThemTien;
            }
            else if(oldCard != null && oldCard.Card.IsFree)
            {
                return LuotMoi;
            }
            else
                return TaiKhoanMoi;
                
        }

        public string CheckMoney(string id)
        {
            DataClasses1DataContext db = new DataClasses1DataContext();
            CardTurn oldCard = db.CardTurns.SingleOrDefault(c => c.CardTurnID == id);

            // id must exist; a missing turn makes oldCard null and this line throws.
            return Convert.ToString(oldCard.Money);
        }

        public string Refund(string id)
        {
            String status = CheckRefund(id);
            // CheckRefund returns "true" or a "fail: ..." message; a failure message is returned
            // unchanged.
            if (status.Equals("true"))
            {
                DataClasses1DataContext db = new DataClasses1DataContext();

                CardTurn oldCard = db.CardTurns.SingleOrDefault(c => c.CardTurnID == id);

                DateTime now = DateTime.Now;

                // The transaction and the returned text take the balance before it is zeroed, so
                // these steps must stay in this order.
                Transaction newTransaction = new Transaction() { TransactionDate = now, TotalMoney = oldCard.Money, CardTurnID = id, TypeID = 2 };

                db.Transactions.InsertOnSubmit(newTransaction);

                // Format "0,0" groups thousands and keeps at least two digits, e.g. 1234567 gives
                // "1,234,567" and 5 gives "05" with comma grouping.
                status = oldCard.Money.ToString("0,0");

                oldCard.Money = 0;
                // Freeing the card makes later credits on this ID open a new turn instead of
                // adding to this one.
                oldCard.Card.IsFree = true;

                db.SubmitChanges();
            }
            

            return status;
        }

        public string CheckRefund(string id)
        {
            DataClasses1DataContext db = new DataClasses1DataContext();

            CardTurn oldCard = db.CardTurns.SingleOrDefault(c => c.CardTurnID == id);

            if (oldCard != null)
            {
                if (oldCard.Card.IsFree)
                {
                    return "fail: Da Rut roi";
                }
            }
            else
            {
                return "fail: ID ko co";
            }

            return "true";
        }

        public string CreateID()
        {
            string characters = "ABCDEFGHIJKLMNOPQRSTUVWXYZabcdefghijklmnopqrstuvwxyz0123456789";
            char[] stringChar = new char[8];
            byte[] buffer = new byte[4];

            using (RNGCryptoServiceProvider random = new RNGCryptoServiceProvider())
            {
                for (int i = 0; i < stringChar.Length; i++)
                {
                    random.GetBytes(buffer);
                    // Each character comes from four random bytes read as an unsigned integer
                    // modulo 62, e.g. a value of 100 gives index 38, which is 'm'.
                    stringChar[i] = characters[(int)(BitConverter.ToUInt32(buffer, 0) % (uint)characters.Length)];
                }
            }

            return new String(stringChar);
        }
    }
}
