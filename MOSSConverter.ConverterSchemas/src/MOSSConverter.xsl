<?xml version="1.0" encoding="utf-8"?>
<!-- Shows a MOSSConverter log (XmlLogWriter) as HTML: the common information, then every message as a table row. -->
<xsl:stylesheet version="1.0" xmlns:xsl="http://www.w3.org/1999/XSL/Transform">
  <xsl:output method="html" encoding="utf-8" />
  <xsl:template match="/MOSSConverterLog">
    <html>
      <head><title>MOSSConverter ログ</title></head>
      <body>
        <h1>MOSSConverter ログ (<xsl:value-of select="@LogLevel" />)</h1>
        <table border="1">
          <xsl:for-each select="CommonInfo//*[not(*)]">
            <tr>
              <th><xsl:value-of select="name()" /></th>
              <td><xsl:for-each select="@*"><xsl:value-of select="." /><xsl:text> </xsl:text></xsl:for-each><xsl:value-of select="text()" /></td>
            </tr>
          </xsl:for-each>
        </table>
        <table border="1">
          <tr><th>日時</th><th>ログレベル</th><th>種類</th><th>変換元</th><th>変換先</th><th>重要度</th><th>メッセージ</th></tr>
          <xsl:for-each select="//LogMessage | //LogSpecialMessage">
            <tr>
              <td><xsl:value-of select="@ConvertStartDateTime" /></td>
              <td><xsl:value-of select="@LogLevel" /></td>
              <td><xsl:value-of select="@LogType" /></td>
              <td><xsl:value-of select="@ConvertFrom" /></td>
              <td><xsl:value-of select="@ConvertTo" /></td>
              <td><xsl:value-of select="@MsgLevel" /></td>
              <td><xsl:value-of select="text()[normalize-space()] | ItemTitle" /></td>
            </tr>
          </xsl:for-each>
        </table>
      </body>
    </html>
  </xsl:template>
</xsl:stylesheet>
