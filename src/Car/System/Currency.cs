// What a Price asks for (see Price.checkCurrency in CarType.cs).
public enum Currency
{
    Cash,
    Gold,
    ResearchPoints,
    CashAndGold,
    CashAndResearchPoints,
    GoldAndResearchPoints,
    All
}
