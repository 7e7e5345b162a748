<?xml version="1.0" encoding="utf-8"?>
<xsl:stylesheet version="1.0" xmlns:xsl="http://www.w3.org/1999/XSL/Transform">
  <xsl:output method="html" indent="yes" />
  <xsl:template match="/">
    <html>
      <head><title>Parked Amount Error List</title></head>
      <body>
        <table border="1">
          <tr><th>Row No.</th><th>Branch Code</th><th>Description</th></tr>
          <xsl:for-each select="DocumentElement/Errors">
            <tr><td><xsl:value-of select="RowNo" /></td><td><xsl:value-of select="BranchCode" /></td><td><xsl:value-of select="Description" /></td></tr>
          </xsl:for-each>
        </table>
      </body>
    </html>
  </xsl:template>
</xsl:stylesheet>
