namespace UJKNET.UjkXrpcModuleTypes
{
    // An item the server holds for the player (gacha draw, login bonus, present) until the game takes it.
    public class UserReceiptData
    {
        public string ghid;
        public string gachaid;
        public string gachatype;
        public string baseid;
        public int quantity;
        public string note;
    }
}
