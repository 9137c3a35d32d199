using System;
using System.Configuration;
using System.Data.Common;
using System.Data.Linq;
using System.Data.Linq.Mapping;

namespace FCMWebService.Model
{
    public class DataClasses1DataContext : DataContext
    {
        public DataClasses1DataContext() : base(CreateConnection())
        {
        }

        private static DbConnection CreateConnection()
        {
            ConnectionStringSettings settings = ConfigurationManager.ConnectionStrings["FCMConnectionString"];
            DbConnection connection = DbProviderFactories.GetFactory(settings.ProviderName).CreateConnection();
            connection.ConnectionString = settings.ConnectionString;
            return connection;
        }

        public Table<User> Users => GetTable<User>();

        public Table<Card> Cards => GetTable<Card>();

        public Table<CardTurn> CardTurns => GetTable<CardTurn>();

        public Table<Transaction> Transactions => GetTable<Transaction>();
    }

    [Table(Name = "Roles")]
    public class Role
    {
        [Column(IsPrimaryKey = true)]
        public int RoleID { get; set; }

        [Column]
        public string RoleName { get; set; }
    }

    [Table(Name = "Users")]
    public class User
    {
        private EntityRef<Role> _Role;

        [Column(IsPrimaryKey = true)]
        public int UserID { get; set; }

        [Column]
        public string Username { get; set; }

        [Column]
        public string Password { get; set; }

        [Column]
        public int RoleID { get; set; }

        [Association(Storage = "_Role", ThisKey = "RoleID", IsForeignKey = true)]
        public Role Role
        {
            get { return _Role.Entity; }
            set { _Role.Entity = value; }
        }
    }

    [Table(Name = "Cards")]
    public class Card
    {
        [Column(IsPrimaryKey = true, IsDbGenerated = true)]
        public int CardID { get; set; }

        [Column]
        public DateTime CreatedDate { get; set; }

        [Column]
        public bool IsFree { get; set; }
    }

    [Table(Name = "CardTurns")]
    public class CardTurn
    {
        private EntityRef<Card> _Card;

        [Column(IsPrimaryKey = true)]
        public string CardTurnID { get; set; }

        [Column]
        public DateTime TurnDate { get; set; }

        [Column]
        public decimal Money { get; set; }

        [Column]
        public int CardID { get; set; }

        [Association(Storage = "_Card", ThisKey = "CardID", IsForeignKey = true)]
        public Card Card
        {
            get { return _Card.Entity; }
            set { _Card.Entity = value; }
        }
    }

    [Table(Name = "Transactions")]
    public class Transaction
    {
        [Column(IsPrimaryKey = true, IsDbGenerated = true)]
        public int TransactionID { get; set; }

        [Column]
        public DateTime TransactionDate { get; set; }

        [Column]
        public decimal TotalMoney { get; set; }

        [Column]
        public string CardTurnID { get; set; }

        [Column]
        public int TypeID { get; set; }
    }
}
