public class HH_OrderInfo {

    public string ID;
    public float Age;

    public HH_OrderInfo(string id, float age) {
        ID = id;
        Age = age;
    }
}
