namespace LordAmbermaze.UI {
    /// <summary>
    /// Drawing of one heart or mana pip: shown or hidden, and how full it is.
    /// </summary>
    public interface IHeartChanger {
        void SetActive(bool active);
        void SetAmount(float amount);
    }
}
