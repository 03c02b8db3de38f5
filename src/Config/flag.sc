{
  "US": {"no": 1, "code": "USA", "filename": "Flag_of_the_United_States", "en": "United States", "zh-hant": "美國", "zh-hans": "美国"},
  "GB": {"no": 2, "code": "GBR", "filename": "Flag_of_the_United_Kingdom", "en": "United Kingdom", "zh-hant": "英國", "zh-hans": "英国"},
  "DE": {"no": 3, "code": "DEU", "filename": "Flag_of_Germany", "en": "Germany", "zh-hant": "德國", "zh-hans": "德国"},
  "JP": {"no": 4, "code": "JPN", "filename": "Flag_of_Japan", "en": "Japan", "zh-hant": "日本", "zh-hans": "日本"},
  "TW": {"no": 5, "code": "TWN", "filename": "Flag_of_Taiwan", "en": "Taiwan", "zh-hant": "台灣", "zh-hans": "台湾"},
  "FA": {"no": 6, "code": "---", "filename": "Flag_of_Unknown", "en": "Unknown", "zh-hant": "未知", "zh-hans": "未知"}
}
