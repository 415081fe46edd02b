TooltipKit = {}
