LibTooltip = {}
