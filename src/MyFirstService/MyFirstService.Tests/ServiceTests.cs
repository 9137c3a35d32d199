/*
 * End-to-end tests of the card and money web service over real HTTP. The static constructor
 * rebuilds the database from the FCM.sql script plus one extra role and two users, then starts one
 * host that every test shares. Each test calls service operations as GET paths through Get and
 * compares the text answers. Because all tests write to the same database file, they each create
 * their own ids rather than relying on fixed rows.
 */
using System.IO;
using System.Net;
using System.Threading.Tasks;
using FCMWebService.Model;
using Xunit;

namespace FCMWebService.Tests
{
    public class ServiceTests
    {
        private const string Address = "http://localhost:8081/Service1.svc";

        /// <summary>
        /// Runs once before any test. FCM.db is deleted first so every run starts from an empty
        /// file, and File.Delete does not throw when the file is absent. The database must be built
        /// before Program.Open, because the host answers requests straight away.
        /// </summary>
        static ServiceTests()
        {
            File.Delete("FCM.db");
            // The inserts are appended after the script text, so the tables that FCM.sql creates
            // exist when these rows are added.
            new DataClasses1DataContext().ExecuteCommand(File.ReadAllText("FCM.sql")
                + "INSERT INTO Roles (RoleName) VALUES ('Manager');"
                + "INSERT INTO Users (Username, Password, RoleID) VALUES ('thu', '123', 1), ('boss', '123', 2);");
            Program.Open(Address);
        }

        private static string Get(string path)
        {
            // Trim strips the quotes around JSON string answers. For example, the body "true" with
            // its quotes becomes true.
            return new WebClient().DownloadString(Address + "/" + path).Trim('"');
        }

        [Fact]
        public void CreateIDAnswersEightLettersOrDigitsEachTimeNew()
        {
            string first = Get("CreateID");
            Assert.Matches("^[A-Za-z0-9]{8}$", first);
            Assert.NotEqual(first, Get("CreateID"));
        }

        [Fact]
        public void CheckLoginLetsInOnlyACashierWithHisPassword()
        {
            Assert.Equal("true", Get("CheckLogin/thu/123"));
            Assert.Equal("false", Get("CheckLogin/thu/321"));
            Assert.Equal("false", Get("CheckLogin/boss/123"));
        }

        [Fact]
        public void AddNewAccountOpensATurnInUseHoldingTheMoney()
        {
            string id = Get("AddNewAccount/52500");
            Assert.Equal("Nap Them Tien", Get("CheckCredit/" + id));
            Assert.Equal("52500", Get("CheckMoney/" + id));

            string[] ids = new string[8];
            // Calls Service1 in-process from eight threads at once to check that concurrent
            // AddNewAccount calls each return an id that can be refunded on its own.
            Parallel.For(0, ids.Length, i => ids[i] = new Service1().AddNewAccount("100"));
            foreach (string each in ids)
            {
                Assert.Equal("100", Get("Refund/" + each));
            }
        }

        [Fact]
        public void CreditTopsUpATurnInUseElseOpensANewAccountOrTurn()
        {
            string id = Get("AddNewAccount/500");
            Assert.Equal(id, Get("Credit/" + id + "/200"));
            Assert.Equal("700", Get("CheckMoney/" + id));

            // Crediting an id with no card answers with a newly made id rather than the one given.
            string account = Get("Credit/unknown1/300");
            Assert.NotEqual("unknown1", account);
            Assert.Equal("300", Get("CheckMoney/" + account));

            Get("Refund/" + id);
            // Once the card is freed by Refund, crediting the old id opens a new turn under a
            // different id.
            string turn = Get("Credit/" + id + "/400");
            Assert.NotEqual(id, turn);
            Assert.Equal("400", Get("CheckMoney/" + turn));
        }

        [Fact]
        public void RefundPaysOutOnceAndFreesTheCard()
        {
            string id = Get("AddNewAccount/52500");
            Assert.Equal("true", Get("CheckRefund/" + id));
            Assert.Equal("52,500", Get("Refund/" + id));
            Assert.Equal("0", Get("CheckMoney/" + id));
            Assert.Equal("LuotMoi", Get("CheckCredit/" + id));
            Assert.Equal("fail: Da Rut roi", Get("CheckRefund/" + id));
            Assert.Equal("fail: Da Rut roi", Get("Refund/" + id));
        }

        [Fact]
        public void UnknownIDIsANewAccountAndCannotBeRefunded()
        {
            Assert.Equal("TaiKhoanMoi", Get("CheckCredit/unknown2"));
            Assert.Equal("fail: ID ko co", Get("CheckRefund/unknown2"));
            Assert.Equal("fail: ID ko co", Get("Refund/unknown2"));
        }

        [Fact]
        public void AddNewTurnPutsTheFreedCardBackInUse()
        {
            string id = Get("AddNewAccount/100");
            Get("Refund/" + id);
            string turn = Get("AddNewTurn/" + id + "/250");
            Assert.Matches("^[A-Za-z0-9]{8}$", turn);
            Assert.Equal("250", Get("CheckMoney/" + turn));
            Assert.Equal("Nap Them Tien", Get("CheckCredit/" + id));
        }
    }
}
