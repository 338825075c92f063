<%@ Page Language="C#" %>
<%@ Register Assembly="EvreTix" Namespace="EvreTix.Framework.Ixveren.Jsons.WebControls" TagPrefix="evretix" %>
<script runat="server">
    public int Add(int a, int b)
    {
        return a + b;
    }

    public string Greet(string name)
    {
        return "Hello, " + name;
    }

    public void Remember(int n)
    {
        this.Application["remembered"] = n;
    }

    public int Recall()
    {
        object n = this.Application["remembered"];
        return n == null ? 0 : (int)n;
    }
</script>
<!DOCTYPE html>
<html>
<head>
    <title>EvreTix example</title>
    <script type="text/javascript">
        function AddCallback(result) { document.getElementById('sum').innerHTML = result; }
        function GreetCallback(result) { document.getElementById('greeting').innerHTML = result; }
        function RecallCallback(result) { document.getElementById('recalled').innerHTML = result; }
        function inputValue(id) { return document.getElementById(id).value; }
    </script>
</head>
<body>
    <form id="form" runat="server">
        <evretix:EvreTixAjaxBase ID="ajax" runat="server" />
        <p>
            <input id="a" value="2" /> + <input id="b" value="3" />
            <button type="button" onclick="Add(inputValue('a'), inputValue('b'))">Add</button>
            <span id="sum"></span>
        </p>
        <p>
            <input id="name" value="world" />
            <button type="button" onclick="Greet(inputValue('name'))">Greet</button>
            <span id="greeting"></span>
        </p>
        <p>
            <input id="n" value="7" />
            <button type="button" onclick="Remember(inputValue('n'))">Remember</button>
            <button type="button" onclick="Recall()">Recall</button>
            <span id="recalled"></span>
        </p>
    </form>
</body>
</html>
