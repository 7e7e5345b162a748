<%@ Page Language="C#" MasterPageFile="~/SaralTDS.master" AutoEventWireup="true" CodeBehind="Import_F005.aspx.cs" Inherits="Customization_Import_F005" %>

<asp:Content ID="cntImport" ContentPlaceHolderID="cphMain" runat="server">
    <script type="text/javascript">
        function EmployeeCheck() {
            var answer = confirm('Warning(s) found in the file. Click on Warning(s) to see them.\nDo you want to import the data anyway?') ? 'YES' : 'NO';
            __doPostBack('EmployeeCheck', answer);
        }
    </script>
    <table id="tblImport" runat="server">
        <tr>
            <td>Import Type</td>
            <td>
                <asp:RadioButton ID="rdbImportTDS" runat="server" GroupName="ImportType" Text="Import TDS" Checked="true" AutoPostBack="true" OnCheckedChanged="rdbDailyImport_CheckedChanged" />
                <asp:RadioButton ID="rdbNonImportTDS" runat="server" GroupName="ImportType" Text="Import Non TDS" AutoPostBack="true" OnCheckedChanged="rdbDailyImport_CheckedChanged" />
                <asp:RadioButton ID="rdbDailyImport" runat="server" GroupName="ImportType" Text="Daily Import" AutoPostBack="true" OnCheckedChanged="rdbDailyImport_CheckedChanged" />
                <asp:RadioButton ID="rdbForm15GHFileImport" runat="server" GroupName="ImportType" Text="Form 15G/H" AutoPostBack="true" OnCheckedChanged="rdbDailyImport_CheckedChanged" />
                <asp:RadioButton ID="rdbParkedAmount" runat="server" GroupName="ImportType" Text="Parked Amount" AutoPostBack="true" OnCheckedChanged="rdbDailyImport_CheckedChanged" />
                <asp:RadioButton ID="rdbCINFileImport" runat="server" GroupName="ImportType" Text="CIN File" AutoPostBack="true" OnCheckedChanged="rdbDailyImport_CheckedChanged" />
                <asp:RadioButton ID="rdbSalaryBulkImport" runat="server" GroupName="ImportType" Text="Salary Bulk Import" AutoPostBack="true" OnCheckedChanged="rdbDailyImport_CheckedChanged" />
            </td>
        </tr>
        <tr id="rowDailyImport" runat="server" style="display: none">
            <td>Daily Import</td>
            <td>
                <asp:RadioButton ID="rdbTermDeposit" runat="server" GroupName="DailyImport" Text="Term Deposit" Checked="true" />
                <asp:RadioButton ID="rdbOtherThanTermDeposit" runat="server" GroupName="DailyImport" Text="Other Than Term Deposit" />
                <asp:RadioButton ID="rdbSalary" runat="server" GroupName="DailyImport" Text="Salary" />
            </td>
        </tr>
        <tr id="rowForm15GHQ" runat="server" style="display: none">
            <td>Quarter</td>
            <td>
                <asp:RadioButton ID="rdbForm15GHQ1" runat="server" GroupName="Quarter" Text="Q1" Checked="true" />
                <asp:RadioButton ID="rdbForm15GHQ2" runat="server" GroupName="Quarter" Text="Q2" />
                <asp:RadioButton ID="rdbForm15GHQ3" runat="server" GroupName="Quarter" Text="Q3" />
                <asp:RadioButton ID="rdbForm15GHQ4" runat="server" GroupName="Quarter" Text="Q4" />
            </td>
        </tr>
        <tr>
            <td>Month</td>
            <td>
                <asp:DropDownList ID="ddlMonth" runat="server" Enabled="false">
                    <asp:ListItem Value="4" Text="April" />
                    <asp:ListItem Value="5" Text="May" />
                    <asp:ListItem Value="6" Text="June" />
                    <asp:ListItem Value="7" Text="July" />
                    <asp:ListItem Value="8" Text="August" />
                    <asp:ListItem Value="9" Text="September" />
                    <asp:ListItem Value="10" Text="October" />
                    <asp:ListItem Value="11" Text="November" />
                    <asp:ListItem Value="12" Text="December" />
                    <asp:ListItem Value="1" Text="January" />
                    <asp:ListItem Value="2" Text="February" />
                    <asp:ListItem Value="3" Text="March" />
                </asp:DropDownList>
            </td>
        </tr>
        <tr>
            <td>File Type</td>
            <td>
                <asp:RadioButton ID="rdbTextFile" runat="server" GroupName="FileType" Text="Text File" Checked="true" />
                <asp:RadioButton ID="rdbZipFile" runat="server" GroupName="FileType" Text="Zip File" />
            </td>
        </tr>
        <tr>
            <td>File</td>
            <td><asp:FileUpload ID="uploadfile" runat="server" /></td>
        </tr>
        <tr>
            <td></td>
            <td><asp:Button ID="btnImport" runat="server" Text="Import" OnClick="btnImport_Click" /></td>
        </tr>
        <tr>
            <td></td>
            <td>
                <asp:Label ID="lblstatus" runat="server" />
                <asp:HyperLink ID="hlnkOpenErrors" runat="server" Target="_blank" Visible="false" />
                <asp:HyperLink ID="hlnkOpenWarning" runat="server" Target="_blank" Visible="false" />
                <asp:HyperLink ID="hlnkErrorLines" runat="server" Target="_blank" Visible="false" />
                <asp:HyperLink ID="hlnkImportStatus" runat="server" Target="_blank" Visible="false" />
            </td>
        </tr>
    </table>
    <asp:HiddenField ID="hdnQuarter" runat="server" />
    <asp:HiddenField ID="hdnSectionID" runat="server" />
    <asp:HiddenField ID="hdnFinYear" runat="server" />
</asp:Content>
